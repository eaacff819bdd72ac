/*
 * Marks its whole GameObject to survive scene loads as soon as it awakes.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Runtime.Components.Helpers
{
  public class DontDestroyHelper : MonoBehaviour
  {
    private void Awake()
    {
      DontDestroyOnLoad(gameObject);
    }
  }
}
