// Stand-in for Unity's SceneManager: loads the scene the start registered under a build index
// (Engine.RegisterScene) at the next frame; an unregistered index is reported as Unity reports
// a scene missing from the build.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestScene(sceneBuildIndex);
        }

        public static void LoadSceneAsync(int sceneBuildIndex)
        {
            Engine.RequestScene(sceneBuildIndex);
        }
    }
}
