/*
 * Writes debug text lines to a file that is created on first use under the temporary cache path,
 * in an ObjectTracker folder plus the constructor's path, with a timestamp prefixed to the
 * filename. LogLine makes sure the file exists, queues the message under a lock, then hands
 * Loom.RunAsync a task that drains the queue into the file and flushes it.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace dortelor.tech.ObjectTracker
{
	public class ObjectTrackerLogger
	{
		private const int kLogBufferSize = 4096;

		private string _filename;
		private string _path;

		private StreamWriter mDebugFile = null;

		private readonly Queue<string> mPendingLines = new Queue<string>();

		public ObjectTrackerLogger( string path, string filename )
		{
			_filename = filename;
			_path = path;
		}

		public void InitFile()
		{
			// Only the first successful call creates a file; if creation throws, mDebugFile stays
			// null, LogLine drops the message and each later call tries again.
			if( mDebugFile == null )
			{
				string timestamp = DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd_hh_mm_ss");
				string dir = string.Format("{0}{1}{2}{3}{4}{5}",
										Application.temporaryCachePath,
										FileUtil.GetPathSeparator(),
										"ObjectTracker",
										FileUtil.GetPathSeparator(),
										_path,
										FileUtil.GetPathSeparator());

				if( !Directory.Exists(dir) )
				{
					Directory.CreateDirectory(dir);
				}
				
				string fullpath = dir + timestamp + _filename;
				try
				{
					mDebugFile = File.CreateText(fullpath);
					if (mDebugFile!=null)
					{
						Debug.Log (string.Format("Logging debug messages to: {0}", fullpath));
					}
				}
				catch (Exception e)
				{
					Debug.LogError (string.Format("Exception raised while creating debug log file '{0}': {1}", fullpath, e.ToString()));
				}
			}
		}

		public void LogLine( string message )
		{
			InitFile();

			if (mDebugFile!=null)
			{
				// One lock guards both queue and writer, so concurrent drain tasks never
				// interleave lines, and a task may find the queue already emptied by an earlier
				// one.
				lock (mPendingLines)
				{
					mPendingLines.Enqueue(message);
				}
				Loom.RunAsync( () =>
				{
					lock (mPendingLines)
					{
						while (mPendingLines.Count > 0)
						{
							mDebugFile.WriteLine(mPendingLines.Dequeue());
						}
						mDebugFile.Flush();
					}
				});
			}
		}
	}
}
