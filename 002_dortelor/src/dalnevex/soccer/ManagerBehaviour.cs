/*
 * Persistent component that owns the manager list and forwards Start, Update, FixedUpdate,
 * LateUpdate and pause calls to each manager in list order. Boot registers four managers, created
 * through their lazy Instance accessors, but only when no ManagerBehaviour instance is set yet. A
 * RebootEvent tears down and terminates every manager and then boots again. Quit and destroy
 * perform the same teardown but leave the list empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace dalnevex.soccer
{
	public class ManagerBehaviour : MonoBehaviour
	{
        #region public properties
		private static ManagerBehaviour _instance;
		public static ManagerBehaviour @Instance
        {
			get { return _instance; }
			private set {}
		}
		
        public static bool @Initialized
        {
			get { return _instance != null; }
			private set {}
		}
		#endregion
		#region private stuff
		private List<IManager> _managers = new List<IManager>();
		private List<EventManager.EventListenerHandle> listeners = new List<EventManager.EventListenerHandle>();
		void Awake()
		{	
			DontDestroyOnLoad(gameObject);
			Boot();
		}

		void Boot()
		{
			// The list is cleared before the check, so a second ManagerBehaviour booting while
			// another exists ends up with an empty list and forwards nothing.
			_managers.Clear();
			if (_instance == null)
			{
				_instance = this;
				_managers.Add(GameMessageManager.Instance);
				_managers.Add(GameStateManager.Instance);
				_managers.Add(ThirdPartyManager.Instance);
				_managers.Add(SmokeTestManager.Instance);
			}
		}
		
		void OnEnable()
		{
			listeners.Add(EventManager.AddListener<RebootEvent>(OnRebootEvent));
		}
		
		void OnDisable()
		{
			foreach (EventManager.EventListenerHandle handle in listeners)
				handle.Remove();
		}
		
		void Start()
		{
			foreach(IManager mgr in _managers)
				mgr.OnStart();
		}
		
		void Update()
		{	
			foreach(IManager mgr in _managers)
				mgr.Update();
		}
		
		void FixedUpdate()
		{
			foreach(IManager mgr in _managers)
				mgr.FixedUpdate();
		}

		void LateUpdate()
		{
			foreach(IManager mgr in _managers)
				mgr.LateUpdate();
		}
		
		public void ReceivedMemoryWarning(string message)
		{
			Debug.Log("Memory Manager RECEIVED LOW MEMORY WARNING!");
		}

		void OnApplicationPause(bool enteringPause)
		{
			foreach(IManager mgr in _managers)
				mgr.OnApplicationPause(enteringPause);
		}

		/// <summary>
		/// Terminate nulls each manager's static instance, so the Instance calls inside Boot
		/// construct and Init fresh managers. _instance has to be nulled before Boot, or Boot would
		/// skip registration.
		/// </summary>
		private void OnRebootEvent(RebootEvent evt, object target)
		{
			foreach(IManager mgr in _managers)
			{
				mgr.OnDestroy();
				mgr.Terminate();
			}
			
			_instance = null;
			Boot();
		}
		
		void OnApplicationQuit()
		{
			foreach(IManager mgr in _managers)
			{
				mgr.OnApplicationQuit();
				mgr.Terminate();
			}
			
			Terminate();
		}
		
		void OnDestroy()
		{
			foreach(IManager mgr in _managers)
			{
				mgr.OnDestroy();
				mgr.Terminate();
			}
	
			Terminate();
		}

		private void Terminate()
		{
			_managers.Clear();
			_instance = null;
		}
		#endregion
	}

}
