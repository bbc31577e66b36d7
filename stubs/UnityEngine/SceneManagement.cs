// Stand-in for UnityEngine.SceneManagement (Unity scene manager), headless: the active scene is plain state the host sets when it loads one.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene s_Active = new Scene { buildIndex = 0 };

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        // Makes the scene with this build index the active one (its objects are the host's to create).
        public static void LoadScene(int sceneBuildIndex)
        {
            s_Active = new Scene { buildIndex = sceneBuildIndex };
        }
    }
}
