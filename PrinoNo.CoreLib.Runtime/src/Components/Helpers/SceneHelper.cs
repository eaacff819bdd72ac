/*
 * Starts an asynchronous load of the scene at build index _sceneIndex in Start, using the
 * configured LoadSceneMode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrinoNo.CoreLib.Runtime.Components.Helpers
{
  public class SceneHelper : MonoBehaviour
  {
    [SerializeField]
    public int _sceneIndex;
    [SerializeField]
    private LoadSceneMode _loadSceneMode;

    private void Start()
    {
      SceneManager.LoadSceneAsync(_sceneIndex, _loadSceneMode);
    }
  }
}
