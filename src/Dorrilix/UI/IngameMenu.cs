using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dorrilix.UI
{
	/// <summary>
	/// Manages player interaction with the in-game menu.
	/// </summary>
	public class IngameMenu : MonoBehaviour
	{
		/// <summary>
		/// The name of the Main Menu scene.
		/// </summary>
		private const string mainMenuSceneName = "MainMenu";

		/// <summary>
		/// Quit the application.
		/// </summary>
		public void QuitToDesktop_onClick()
		{
			// Application.Quit has no effect in the editor.
			Application.Quit();
		}

		/// <summary>
		/// Return to the Main Menu scene.
		/// </summary>
		public void QuitToMainMenu_onClick()
		{
			// The scene must be included in the build settings to load by name.
			SceneManager.LoadScene(mainMenuSceneName);
		}

		/// <summary>
		/// Show the "Are you sure?" prompt when attempting to quit.
		/// </summary>
		public void ShowConfirmQuitToDesktop_onClick()
		{
			// Child 1 holds the confirmation panels: index 0 for the main menu and index 1 for the
			// desktop. Reordering the hierarchy breaks these lookups.
			RectTransform confirmationPanel = transform.GetChild(1).GetChild(1).GetComponent<RectTransform>();
			confirmationPanel.gameObject.SetActive(true);
			// "No" gets focus so a stray confirm press cancels.
			confirmationPanel.transform.Find("No").GetComponent<UnityEngine.UI.Button>().Select();
		}

		/// <summary>
		/// Show the "Are you sure?" prompt when returning to the Main Menu.
		/// </summary>
		public void ShowConfirmQuitToMainMenu_onClick()
		{
			RectTransform confirmationPanel = transform.GetChild(1).GetChild(0).GetComponent<RectTransform>();
			confirmationPanel.gameObject.SetActive(true);
			confirmationPanel.transform.Find("No").GetComponent<UnityEngine.UI.Button>().Select();
		}

		/// <summary>
		/// Cancel quitting to the Main Menu or quitting the game.
		/// </summary>
		public void CancelQuitting()
		{
			// Hides both panels whichever was open, then passes true, which hides the quit menu
			// itself.
			transform.GetChild(1).GetChild(0).GetComponent<RectTransform>().gameObject.SetActive(false);
			transform.GetChild(1).GetChild(1).GetComponent<RectTransform>().gameObject.SetActive(false);
			ToggleQuitMenu(true);
		}

		/// <summary>
		/// Toggle the quit menu's visibility.
		/// </summary>
		/// <param name="isActive">Whether the quit menu is currently enabled.</param>
		public void ToggleQuitMenu(bool isActive)
		{
			// The argument is the current state: true hides the menu, false shows it.
			if (isActive)
				HideQuitMenu();
			else
				ShowQuitMenu();
		}

		/// <summary>
		/// Show the quit menu.
		/// </summary>
		public void ShowQuitMenu()
		{
			this.gameObject.SetActive(true);
			this.gameObject.transform.Find("ActionsPanel").transform.Find("QuitToMainMenu_btn").GetComponent<UnityEngine.UI.Button>().interactable = true;
			this.gameObject.transform.Find("ActionsPanel").transform.Find("QuitToMainMenu_btn").GetComponent<UnityEngine.UI.Button>().Select();
			// The flag is flipped, not set, so Show and Hide must alternate. Calling Show twice
			// leaves the flag false while the menu is visible.
			Singleton<GameState>.Instance.playerUsingQuitMenu = !Singleton<GameState>.Instance.playerUsingQuitMenu;
		}

		/// <summary>
		/// Hide the quit menu.
		/// </summary>
		public void HideQuitMenu()
		{
			this.gameObject.SetActive(false);
			// Same flip as in ShowQuitMenu; an extra Hide inverts the flag too.
			Singleton<GameState>.Instance.playerUsingQuitMenu = !Singleton<GameState>.Instance.playerUsingQuitMenu;
		}
	}
}
