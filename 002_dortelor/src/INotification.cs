/*
 * Declares sending, repeating and stopping notifications by id, plus a system-enabled check.
 */
using System;

public interface INotification
{
	void Send(int id, DateTime dateTime, string title, string body);
	void SendRepeating();
	void Stop(int id);
	void StopAll();
	bool SystemNotificationsEnabled();
}
