/*
 * Generic lazy singleton base for managers. The first access to Instance constructs T and calls
 * Init, and Terminate clears the instance so the next access builds a fresh one. Initialized is
 * true only when an instance exists and IsInitialized, which subclasses may override, agrees.
 */
using UnityEngine;


namespace dalnevex.soccer
{
	public class Manager <T> : IManager where T : Manager<T>, new()
	{
		protected static T _instance;

		public static T Instance
		{
			get 
			{ 
				if (_instance == null)
				{
					_instance = new T();
					_instance.Init();
				}
				
				return _instance;
			}
		}
		
		public static bool Initialized
		{
			get { return _instance != null && _instance.IsInitialized(); }
		}

		protected virtual bool IsInitialized()
		{
			return true;
		}
		
		public virtual void Init() {}
		public virtual void OnStart() {}
		public virtual void FixedUpdate() {}
		public virtual void Update() {}
		public virtual void LateUpdate() {}
		public virtual void OnApplicationQuit() {}
		public virtual void OnApplicationPause(bool enteringPause) {}
		public virtual void OnDestroy() {}
		
		public void Terminate()
		{
			_instance = null;
		}
	}
}
