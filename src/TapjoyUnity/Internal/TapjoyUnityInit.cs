/*
 * Connects Unity's scene API to the SDK's UnityDependency hooks. The first Awake installs the
 * Android binding, subscribes to three SceneManager events and fills the scene-query and JSON
 * delegates. Each Scene is converted into a SceneCompat along the way.
 */
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        static bool initialized = false;

        void Awake()
        {
            // The static flag makes later Awake calls skip setup, so the handlers are never
            // subscribed twice.
            if (!initialized)
            {
                initialized = true;

                ApiBindingAndroid.Install();

                SceneManager.activeSceneChanged += (oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
                SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
                SceneManager.sceneUnloaded += (scene) => UnityDependency.OnSceneUnloaded(Wrap(scene));
                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
                UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));
                UnityDependency.ToJson = JsonUtility.ToJson;
            }
        }

        private static SceneCompat Wrap(Scene scene)
        {
            // Copies the scene's validity, build index, name and path into the compat wrapper.
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
