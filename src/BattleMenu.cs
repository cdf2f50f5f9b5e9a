/*
 * Drives the battle actions menu as a scene singleton. Awake keeps the parent canvas and loads the
 * skill-button prefab. Start obtains the game manager, reads the level size, finds the actions
 * panel and skills submenu by child index, and hides both. EnableActionsMenu places the menu next
 * to a unit's tile and raises GameState.unitUsingActionsMenu, which stops cursor movement until
 * DisableActionsMenu clears it. RefreshMenu rebuilds the attack label and skill buttons from the
 * active unit, and the click handlers pass each choice to the game manager's BattleController.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorrilix.Core.Managers;

public class BattleMenu : Singleton<BattleMenu>, ILoadGameManager 
{
    // External Modules
    private IGameManager gameManager;

    // Sizes and misc
    private const int canvasUnitsInWorldUnit = 49;
    private int cameraTilesWidth;
    private int cameraTilesHeight;

    public bool isActionsMenuActive;
    public bool isSkillsSubmenuActive;
    
    // GameObjects and transforms
    private GameObject battleMenuCanvas;
    private GameObject battleMenu;
    
    private GameObject actionsPanel;
    private RectTransform skillsSubmenuRectTransform;
    private GameObject skillButtonPrefab;

    
    /// <summary>
    /// InitializeOnStart always calls this, so a controller passed to LoadGameManager beforehand is
    /// replaced by GameManager.Instance, or by null when no object named GameManager exists, and
    /// InitializeOnStart then throws a NullReferenceException reading Level.
    /// </summary>
    public void ReferenceGameManager()
    {
       
        if (GameObject.Find("GameManager"))
        {
            gameManager = GameManager.Instance;
        }
        else
        {
            gameManager = null;
            Debug.LogWarning("Couldn't reference Game Manager.");
        }
    }

    public void LoadGameManager(IGameManager controller)
    {
        this.gameManager = controller;
    }

    protected override void InitializeOnAwake()
    {
        battleMenuCanvas = transform.parent.gameObject;
        skillButtonPrefab = Resources.Load<GameObject>(@"Prefabs/UI/Canvas/SkillButton");
    }

    protected override void InitializeOnStart()
    {        
        ReferenceGameManager();

        this.cameraTilesHeight = gameManager.Level.Height; 
        this.cameraTilesWidth = gameManager.Level.Width;
        
        // Relies on hierarchy order: child 0 is the actions panel and the first child of child 1
        // is the skills submenu container.
        actionsPanel = transform.GetChild(0).gameObject;
       
        skillsSubmenuRectTransform = transform.GetChild(1).GetChild(0).GetComponent<RectTransform>();
        skillsSubmenuRectTransform.gameObject.SetActive(true);

        DisableActionsMenu();
        DisableSkillsSubmenu();
    }

    public void EnableActionsMenu(Point unitPosition)
    {
        // Calling again while open does nothing, so the menu is not moved to another unit until it
        // has been closed.
        if (isActionsMenuActive == false)
        {
            Vector2 menuPosition = new Vector2();
            Vector2 triggeredSubmenuPivot = new Vector2(0, 0);

            // Tiles to the right side of the camera
            if (unitPosition.x >= cameraTilesWidth * 0.5f)
            {
                // On the right half of the level the menu opens two tiles to the left and the
                // submenu pivots on its right edge; e.g. with width 20, a unit at x 12 puts the
                // menu at x 10 with pivot x 1, while a unit at x 4 gives x 5 and pivot 0.
                menuPosition.x = unitPosition.x - 2;
                triggeredSubmenuPivot.x = 1;
            }
            else
            {
                menuPosition.x = unitPosition.x + 1;
                triggeredSubmenuPivot.x = 0;
            }

            // The menu sits one tile below the unit unless that falls under y 1, in which case it
            // goes one tile above (a unit at y 1 gives y 2); near the top it is held at height
            // minus 2.
            menuPosition.y = unitPosition.y - 1;

            // Y axis
            if (menuPosition.y < 1)
            {
                menuPosition.y = unitPosition.y + 1;
            }
            else if (menuPosition.y > (cameraTilesHeight - 3))
            {
                menuPosition.y = cameraTilesHeight - 2;
            }
            
            transform.position = menuPosition;

            actionsPanel.transform.Find("Attack_btn").GetComponent<Button>().interactable = true;
            actionsPanel.transform.Find("Attack_btn").GetComponent<Button>().Select();

            skillsSubmenuRectTransform.pivot = triggeredSubmenuPivot;

            // Sets the local flag and the shared GameState flag together; BaseCursor.Update reads
            // the shared flag to stop cursor movement while the menu is open.
            isActionsMenuActive = Singleton<GameState>.Instance.unitUsingActionsMenu = true;

            EnableActionMenu();
            
        }
    }

    public void DisableActionsMenu()
    {
        // Clearing the shared flag releases the cursor; the submenu is closed before this object
        // deactivates itself.
        isActionsMenuActive = Singleton<GameState>.Instance.unitUsingActionsMenu = false;

        transform.Find("ActionsPanel").Find("Attack_btn").GetComponent<Button>().interactable = false;

        DisableSkillsSubmenu();
        DisableActionMenu();
    }

    public void EnableSkillsSubmenu()
    {
        if (isSkillsSubmenuActive == false)
        {        
            skillsSubmenuRectTransform.gameObject.SetActive(true);
            skillsSubmenuRectTransform.transform.localPosition = new Vector2(0, skillsSubmenuRectTransform.transform.localPosition.y);

            // The first child is the first skill button; with no skill buttons GetChild(0) would
            // throw, and RepopulateSkillsSubmenu makes the Skills button non-interactable when the
            // skill list is empty.
            skillsSubmenuRectTransform.transform.GetChild(0).GetComponent<Button>().interactable = true;
            skillsSubmenuRectTransform.transform.GetChild(0).GetComponent<Button>().Select();
    
            isSkillsSubmenuActive = true;
        }
    }

    public void DisableSkillsSubmenu()
    {
        skillsSubmenuRectTransform.gameObject.SetActive(false);
        isSkillsSubmenuActive = false;
    }

    public void RefreshMenu()
    {
        RepopulateBasicAttackSubmenu();
        RepopulateSkillsSubmenu();
    }

    private void RepopulateBasicAttackSubmenu()
    {
        Dorrilix.IngameElements.Units.BasicUnit activeUnit = gameManager.ActiveUnit; // Get currently active unit

        string basicAttackName = SkillInfo.GetSkillInfoByID(activeUnit.BasicAttack).Name;
   
        actionsPanel.transform.Find("Attack_btn").GetChild(0).GetComponent<Text>().text = basicAttackName;
    }

    private void RepopulateSkillsSubmenu()
    {
        // Variables
        System.Collections.Generic.List<string> skillList = gameManager.ActiveUnit.Skills;
        Button skillsSubmenuButton = actionsPanel.transform.Find("Skills_btn").GetComponent<Button>();

        // Enable/disable submenu trigger button if there are skills available
        if (skillList.Count == 0)
        {
            skillsSubmenuButton.interactable = false;
        }
        else
        {
            skillsSubmenuButton.interactable = true;
        }

        // Destroy previous skill buttons
        foreach (Transform skillButton in skillsSubmenuRectTransform.gameObject.transform)
        {
            Destroy(skillButton.gameObject);
        }

        // Create and populate skill buttons
        foreach (string skillID in skillList)
        {
            Skill skillInfo = SkillInfo.GetSkillInfoByID(skillID);
            GameObject skillButton = Instantiate(skillButtonPrefab);
            skillButton.transform.GetChild(0).GetComponent<Text>().text = string.Format("{0} ({1} SP)", skillInfo.Name, skillInfo.Cost);
            // Each foreach iteration has its own skillID variable, so every button's listener
            // passes its own skill ID rather than the last one.
            skillButton.GetComponent<Button>().onClick.AddListener(
                () => { UseSkillButton_onClick(skillID); }
            );

            // Navigation behaviour
            Navigation.Mode navigationMode = Navigation.Mode.Automatic;
            Navigation skillButtonNavigation = new Navigation() { mode = navigationMode };
            skillButton.GetComponent<Button>().navigation = skillButtonNavigation;

            // Passing false keeps the prefab's local position, rotation and scale instead of
            // preserving its world position under the new parent.
            skillButton.transform.SetParent(skillsSubmenuRectTransform.gameObject.transform, false);
        }
    }

    private void EnableActionMenu()
    {
        gameObject.SetActive(true);
    }

    private void DisableActionMenu()
    {
        gameObject.SetActive(false);
    }

    public void BasicAttackButton_onClick()
    {
        gameManager.BattleController.BasicAttackAction();
    }

    public void Defend_onClick()
    {
        gameManager.BattleController.DefendAction();        
    }

    public void SkillsSubmenuButton_onClick()
    {
        EnableSkillsSubmenu();
    }

    /// <summary>
    /// The argument is the skill ID captured by the button listener; the submenu closes before the
    /// action is requested.
    /// </summary>
    public void UseSkillButton_onClick(string skillName)
    {
        DisableSkillsSubmenu();
        gameManager.BattleController.UseSkillAction(skillName, true);
    }

    public void EndTurnButton_onClick()
    {
        gameManager.BattleController.EndTurnAction();
    }
}
