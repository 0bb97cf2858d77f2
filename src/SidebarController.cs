using UnityEngine;
using Cribbage;


public class SidebarController : MonoBehaviour
{

	public Transform		sidebar;

	private Animator		animator;


	void Start()
	{
		animator = sidebar.GetComponent<Animator>();
		
		// The sidebar animates open immediately on start.
		animator.SetTrigger("Trig-Open");
	}
	

	public void SidebarOpened()
	{
		// Here you place any code to run when sidebar is finished opening.
	}

	
	/// <summary>
	/// Called when the close animation ends; this is where the object is actually destroyed.
	/// </summary>
	public void SidebarClosed()
	{
		// Here you place any code to run when sidebar is closed.
		DestroyObject(gameObject);
	}


	public void UserSelectedResume()
	{
		AppController.ResumeSavedGame();
		Dismiss();
	}


	public void UserSelectedMainMenu()
	{
		AppController.ExitGame();
		Dismiss();
	}


	public void UserSelectedForfeit()
	{
		GameBoard gameBoard = AppController.ActiveGame();
		// The forfeit is recorded with the app as winner, then the game is ended and the saved game
		// cleared before exit.
		gameBoard.ForfeitGameWithWinner(PlayerIndex.App);
		gameBoard.EndGame();
		GameNotificationMove.PostNotification(this, AppController.ActiveGame());
		// Saving null removes the saved game so a forfeited game cannot be resumed.
		StorageManager.SaveGame(null);
		AppController.ExitGame();
		Dismiss();
	}


	public void UserSelectedContact()
	{
		// Show a modal full screen web view on top of the sidebar.
		string urlStr = "https://www.support.example/game_support/support/UltimateCribbage_CS.php";

		// Assemble diagnostic info to pass back.
		var diagnostics = SystemInfoManager.GetDiagnosticInfo();
		// Encode the string(s) to base 64 to avoid logging issues.
		byte[] parameterBytes = System.Text.Encoding.UTF8.GetBytes(diagnostics);

		// Diagnostics go as Base64 of their UTF-8 bytes in one "parameters" form field.
		string base64EncodedParameterString = System.Convert.ToBase64String(parameterBytes);
		var parameters = new System.Collections.Generic.Dictionary<string, string> { { "parameters", base64EncodedParameterString } };
		var webViewRequest = WebViewRequest.PostRequest(urlStr, parameters);
		WebView.Show(webViewRequest);
	}


	public void UserSelectedDismiss()
	{
		Dismiss();
	}


	/// <summary>
	/// Dismiss only starts the close animation; destruction waits for SidebarClosed.
	/// </summary>
	private void Dismiss()
	{
		animator.SetTrigger("Trig-Dismiss");
	}
}
