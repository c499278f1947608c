using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Synerex
{
	/// <summary>
	/// Static logger. Each call is filtered against LoggingLevel bit flags, and the default of NONE
	/// writes nothing until a level is set.
	/// </summary>
	public static class Log
	{
		[Flags]
		public enum Level
		{
			NONE  = 0x00,
			DEBUG = 0x01,
			INFO  = 0x02,
			WARN  = 0x04,
			ERROR = 0x08,
			TAG   = 0x10,
			/// <summary>
			/// ALL also sets bits above TAG, so every flag test passes.
			/// </summary>
			ALL   = 0x3FF
		} // Level

		static Log.Level mLoggingLevel = Level.NONE;

		public static Level LoggingLevel
		{
			get { return mLoggingLevel; }
			set { mLoggingLevel = value; }
		} // LoggingLevel

		public static event LogWrite onLogWrite = null;

		public static event System.Action<Exception> onLogException = null;

		#region STANDARD METHODS
		public static void d(string text)
		{
			if ((mLoggingLevel & Level.DEBUG) != Level.DEBUG)
				return;

			write("(D) " + text);
		} // d

		/// <summary>
		/// string.Format runs before the level check, so the arguments are formatted even when the
		/// message is dropped.
		/// </summary>
		public static void d(string text, params object[] args)
		{
			d(string.Format(text, args));
		} // d

		public static void i(string text)
		{
			if ((mLoggingLevel & Level.INFO) != Level.INFO)
				return;

			write("(I) " + text);
		} // i

		public static void i(string text, params object[] args)
		{
			i(String.Format(text, args));
		} // i

		public static void w(string text)
		{
			if ((mLoggingLevel & Level.WARN) != Level.WARN)
				return;

			write("(W) " + text);
		} // w

		public static void w(string text, params object[] args)
		{
			w(string.Format(text, args));
		} // w

		public static void e(string text)
		{
			if ((mLoggingLevel & Level.ERROR) != Level.ERROR)
				return;

			write("(E) " + text);
		} // e
		public static void e(string text, params object[] args)
		{ 
			e(string.Format (text, args));
		} // e

		public static void e(string text, Exception ex)
		{
			if ( (mLoggingLevel & Level.ERROR) != Level.ERROR)
				return;

			write("(E) " + text, ex);
		} // e - exception

		/// <summary>
		/// A tagged line needs both the TAG bit and a tag listed by SetTags. Unlike TagEnabled,
		/// this does not guard against a null tag.
		/// </summary>
		public static void t(string tag, string text)
		{
			if ( (mLoggingLevel & Level.TAG) != Level.TAG)
				return;

			// Check tags
			if ( !tags.ContainsKey(tag))
				return;

			write(String.Format("({0}) {1}", tag, text));
		} // t

		public static void t(string tag, string formatText, params object[] args)
		{
			t(tag, String.Format(formatText, args));
		} // t

		private static Dictionary<string, byte> tags = new Dictionary<string, byte>();
		public static bool TagEnabled(string tag) { return tag != null && tags.ContainsKey(tag); }
		/// <summary>
		/// Replaces the whole tag set. Null and empty entries are skipped, and duplicates collapse
		/// into one key.
		/// </summary>
		public static void SetTags(string[] tags)
		{
			Log.tags.Clear();
			foreach (string tag in tags)
			{
				if ( String.IsNullOrEmpty(tag))
					continue;

				Log.tags[tag] = 1;
			}
		} // SetTags
		#endregion

		/// <summary>
		/// Implementation of write. Is used for all logs (error, debug, warnings).
		/// </summary>
		/// <param name="text">The text to write to the log</param>
		private static void write(string text)
		{
			write(text, null);
		} // write

		/// <summary>
		/// Implementation of write. Handles log and runtime exceptions
		/// </summary>
		/// <param name="text">The text to write</param>
		/// <param name="ex">The exception</param>
		private static void write(string text, Exception ex)
		{
			// Normal log
			if (onLogWrite != null)
			{
				// A subscriber receives every line and the Unity console is bypassed. The
				// "(E)"/"(W)" prefix only picks the Unity call when nobody is subscribed.
				onLogWrite(text);
			}
		 	else if ( text.StartsWith("(E)") )
			{
				UnityEngine.Debug.LogError(text);
			}
			else if ( text.StartsWith("(W)") )
			{
				UnityEngine.Debug.LogWarning(text);
			}
			else
			{
				UnityEngine.Debug.Log(text);
			} // else -- if

			// Exception (if set)
			if (ex != null)
			{
				// Exceptions follow the same rule: a subscriber takes them instead of
				// Debug.LogException.
				if (onLogException != null)
					onLogException(ex);
				else
					UnityEngine.Debug.LogException(ex);
			}
		} // write

		public static void DumpLog()
		{
		} // DumpLog
	} // Log
} // Synerex
