// Stand-in for Unity's SceneManager: the load happens at the end of the frame (Engine).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Raised when a scene's objects are gone, before the next scene is built.</summary>
		public static Events.UnityAction<Scene> sceneUnloaded;

		public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }

		public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(Engine.SceneName(sceneBuildIndex)); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			Engine.RequestLoad(sceneName);
			return new AsyncOperation { isDone = true };
		}

		public static Scene GetActiveScene() { return new Scene(Engine.activeSceneName); }
	}

	public struct Scene
	{
		public Scene(string name)
		{
			this.name = name;
		}

		public string name { get; }
	}
}
