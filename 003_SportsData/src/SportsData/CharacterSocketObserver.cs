/*
 * Forwards a socket's attachment event to an observer. The constructor subscribes to the observed
 * socket's attached event, and each time it is raised the attached socket is passed on to the
 * observer's OnNewSocketAttachment. Dispose unsubscribes; the finalizer unsubscribes only if
 * Dispose never ran.
 */
using System;
using Newtonsoft.Json;

namespace SportsData
{
	public interface IOnNewSocketAttachment {
		void  OnNewSocketAttachment( System.Object sender, CharacterSocket newPart );
	}
	
	public class CharacterSocketObserver<ObserverType> where ObserverType : IOnNewSocketAttachment, IDisposable 
	{
		public CharacterSocket observed;
		public ObserverType observer;
		
		NewSocketAttachment callback;
		
		public CharacterSocketObserver( ObserverType observerOfSocket, CharacterSocket observedSocket ) 
		{
			observer = observerOfSocket;
			observed = observedSocket;
			
			callback = OnNewSocketAttachmentCallback;
			observed.attached += callback;
		}
		
		public void  Dispose(){
			if( callback != null ){
				observed.attached -= callback;
			}
			// Clearing the delegate makes a second Dispose, and the finalizer, skip the
			// unsubscribe.
			callback = null;
		}
		
		~CharacterSocketObserver(){
			if( callback != null ) {
				observed.attached -= callback;
			}
		}
		
		void OnNewSocketAttachmentCallback( System.Object sender, NewSocketEventArgs e ) 
		{
			observer.OnNewSocketAttachment( sender, e.socket ); 

		}
	}
}
