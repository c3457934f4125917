using UnityEngine;

/// <summary>
/// The AR match screen: once every AR client in the room is ready the player places the play
/// surface; the quit button leaves AR mode.
/// </summary>
public partial class ArUIController : Singleton<ArUIController>
{
	/// <summary>
	/// True from the moment every AR client is ready; the play surface asks this only until it is
	/// placed.
	/// </summary>
	public bool IsWaitingForPlacement()
	{
		ArMatchManager matchManager = ArMatchManager.Instance;
		return matchManager != null && matchManager.AllClientsReady();
	}

	public void OnQuitPressed()
	{
		ArModeController arMode = ArModeController.Instance;
		if (arMode != null)
		{
			arMode.QuitArMode();
		}
	}
}
