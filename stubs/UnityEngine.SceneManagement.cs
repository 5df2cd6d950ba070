// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): the host registers a builder per index;
// loads and unloads take effect at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class AsyncOperation
    {
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Engine.scenes.Count; } }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Engine.sceneOps.Add(() =>
            {
                if (mode == LoadSceneMode.Single)
                    foreach (SceneData s in Engine.scenes.ToArray()) Engine.UnloadScene(s);
                Engine.LoadScene(sceneBuildIndex);
            });
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            Engine.sceneOps.Add(() =>
            {
                SceneData s = Engine.scenes.Find(x => x.buildIndex == sceneBuildIndex);
                if (s != null) Engine.UnloadScene(s);
            });
            return new AsyncOperation();
        }
    }
}
