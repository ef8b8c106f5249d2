/*
 * Base for components that keep one static instance per type: the first to wake becomes Instance,
 * and later copies destroy their whole GameObject before OnAwake runs. Subclasses put wake-up
 * logic in OnAwake because Awake here is private.
 */
using UnityEngine;

namespace Utils
{
   public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        public static T Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this as T;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            OnAwake();
        }

        protected virtual void OnAwake()
        {
            
        }
        
    }
}
