// Puts the static state of the engine stand-in's extra systems (screen, quality, physics ignore lists, shader
// globals, the active render texture, loaded navigation data, the current event system, audio listener, gizmo
// colour) back as at start-up. Called by EngineHost.Reset so that each test starts clean.
namespace UnityEngine
{
	internal static class ExtrasState
	{
		internal static void Reset()
		{
			Screen.SetResolution(1920, 1080, true);
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			QualitySettings.shadows = ShadowQuality.All;
			QualitySettings.shadowDistance = 150f;
			Physics.ResetAll();
			Shader.ResetAll();
			RenderTexture.active = null;
			AI.NavMesh.RemoveAllNavMeshData();
			EventSystems.EventSystem.current = null;
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			Gizmos.color = Color.white;
			Gizmos.matrix = Matrix4x4.identity;
		}
	}
}
