/*
 * Runs coroutines on the ManagerBehaviour instance, so static code can start and stop them without
 * its own MonoBehaviour. Each call does nothing until that instance is initialized. Until then
 * StartCoroutine returns null, which callers must allow for.
 */
using UnityEngine;
using System.Collections;

namespace dalnevex.soccer
{
    public static class CoroutineManager
    {
        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = null;

            if(ManagerBehaviour.Initialized)
            {
                c = ManagerBehaviour.Instance.StartCoroutine(routine);
            }

            return c;
        }

        public static void StopCoroutine(Coroutine routine)
        {
            if(ManagerBehaviour.Initialized)
            {
                ManagerBehaviour.Instance.StopCoroutine(routine);
            }
        }

        public static void StopAllCoroutines()
        {
            // Stops only the coroutines running on the ManagerBehaviour instance.
            if(ManagerBehaviour.Initialized)
            {
                ManagerBehaviour.Instance.StopAllCoroutines();
            }
        }
    }
}
