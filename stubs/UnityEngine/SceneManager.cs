// Stand-in for the Unity engine (UnityEngine), which can't be had here: scene loading, which
// the host carries out after the current step.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex);
}
