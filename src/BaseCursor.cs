/*
 * Base for map cursors. Awake caches the sprite and the name lists used to pick a player colour,
 * and Start then hands over to the subclass's InitialiseCursor. Each frame, Update first checks
 * that the game is not paused, no menu is open and the cursor is not locked. It then records the
 * last position and routes input to the mouse hook if the mouse moved, or to the keyboard and
 * gamepad hooks otherwise. Subclasses store the position and do the movement through these hooks,
 * while colour, visibility and locking are handled here.
 */
using System;
using UnityEngine;
using Dorrilix.Core.Managers;

public abstract class BaseCursor : MonoBehaviour, ICursor 
{
    public float JoystickMinCooldown;
    public bool IsPositionLocked;
    public bool EnableDebug;

    protected GameObject cursorGO;
    protected Color color; // Added to prevent unknown color setups
    protected SpriteRenderer cursorSprite;
    protected Texture2D defaultCursor;

    protected float positionX;
    protected float positionY;
    protected float previousPositionX;
    protected float previousPositionY;
    protected float limitX;
    protected float limitY;

    protected string[] P1Denominations;
    protected string[] P2Denominations;
    
    protected float joystickCooldownTime;
    
    protected PlayerType controllingPlayer;

    /// <summary>
    /// Computed on each read by the subclass's GetPosition; the empty setter means any assignment
    /// is silently discarded.
    /// </summary>
    public Point Position
    {
        get { return GetPosition(); }
        private set { } // Private setter makes read-only
    }

    public Point PreviousPosition
    {
        get { return GetPreviousPosition(); }
        private set { } // Private setter makes read-only   
    }

    public virtual Vector2 WorldPosition
    {
        get;
        protected set;
    }


    public abstract void InitialiseCursor();
    protected abstract Point GetPosition();
    protected abstract Point GetPreviousPosition();
   
    /// <summary>
    /// Runs before Start, so the sprite and name arrays exist before InitialiseCursor or
    /// SetCursorColorByPlayer use them; calling SetCursorColorByPlayer earlier would pass a null
    /// array to Array.IndexOf and throw.
    /// </summary>
    private void Awake()
    {
        // Initialisation
        InitialiseBaseCursor();
    }

    private void Start()
    {
        // Initialisations
        InitialiseCursor();
    }

    public void InitialiseBaseCursor()
    {   
        cursorSprite = gameObject.GetComponent<SpriteRenderer>();

        if (EnableDebug)
        {
            gameObject.AddComponent<DebugCursor>();
        }
        
        P1Denominations = new string[] { "P1", "player1"};
        P2Denominations = new string[] { "P2", "player2"};
    }

    protected void Update()
    {
        // Position flags
        if (!GameState.Instance.isGamePaused && !IsPositionLocked 
                && !GameState.Instance.unitUsingActionsMenu && !GameState.Instance.playerUsingQuitMenu)
        {
            // Captured before the movement hooks run, so PreviousPosition holds the position from
            // the last frame in which this block ran.
            previousPositionX = positionX;
            previousPositionY = positionY;
            // Both mouse axes at zero mean the mouse did not move this frame; keyboard and then
            // gamepad get a turn, so gamepad input can overwrite keyboard movement from the same
            // frame.
            if (Input.GetAxis("Mouse X") == 0 && Input.GetAxis("Mouse Y") == 0)
            {
                MovementInputViaKeyboard();
                MovementInputViaGamepad();
            }
            else
            {
                MovementInputViaMouse();
            }
                        

            // Joystick cooldown 
            if (joystickCooldownTime > 0)
            {
                joystickCooldownTime -= Time.deltaTime;
            }
            else
            {
                joystickCooldownTime = 0;
            }
        }
    }
     
    public virtual void ChangePosition(Point newPosition)
    {
        // By default, do nothing. Intended to be overriden by child classes
    }

    public virtual void ChangePosition(float newPositionX, float newPositionY)
    {
        // By default, do nothing. Intended to be overriden by child classes
    }

    protected virtual void MovementInputViaKeyboard()
    {
        // By default, do nothing. Intended to be overriden by child classes
    }
    
    protected virtual void MovementInputViaMouse()
    {
        // By default, do nothing. Intended to be overriden by child classes     
    }

    protected virtual void MovementInputViaGamepad()
    {
        // By default, do nothing. Intended to be overriden by child classes
    }
    
    public void EnableCursor()
    {
        gameObject.SetActive(true);
    }

    public void DisableCursor()
    {
        gameObject.SetActive(false);
    }

    public void ChangeColor(Color color)
    {       
        this.color = color;
        cursorSprite.color = color;
    }

    public void ShowCursor()
    {
        cursorSprite.color = color;
    }

    /// <summary>
    /// Hides by making the sprite transparent, so the GameObject stays active, Update keeps moving
    /// the cursor and the stored colour is kept for ShowCursor.
    /// </summary>
    public void HideCursor()
    {
        cursorSprite.color = Color.clear;
    }

    public void SetCursorUnderPlayerControl(string playerTag, PlayerType playerType)
    {     
        controllingPlayer = playerType;
        SetCursorColorByPlayer(playerTag);
    }
    
    /// <summary>
    /// Matching is exact and case-sensitive: "P1" or "player1" gives blue, "P2" or "player2" red,
    /// and anything else, such as "Player1", green.
    /// </summary>
    public void SetCursorColorByPlayer(string player)
    {
        Color playerColor;

        if (Array.IndexOf(P1Denominations, player) > -1)
        {
            playerColor = Color.blue;
        } 
        else if(Array.IndexOf(P2Denominations, player) > -1)
        {
            playerColor = Color.red;
        }
        else
        {
            playerColor = Color.green;
        }

        this.ChangeColor(playerColor);
    }

    /// <summary>
    /// While locked, Update skips both input handling and the previous-position capture, so it no
    /// longer changes Position or PreviousPosition.
    /// </summary>
    public void LockPosition()
    {
        this.IsPositionLocked = true;
    }

    public void UnlockPosition()
    {
        this.IsPositionLocked = false;
    }
}
