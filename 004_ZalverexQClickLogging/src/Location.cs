/*
 * Produces method-name strings for where code runs by walking the current stack trace. The default
 * constructor records its caller as "Type: signature". GetLevel and the Here family return
 * "Namespace.Type.Method" instead. In every form, the '+' that separates nested types is turned
 * into '.'. An index beyond the stack depth falls back to the outermost frame instead of failing.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Zalverex.QClick.Logging
{
	/// <summary>
	/// Summary description for Location.
	/// </summary>
	public class Location
	{
		public string        m_sLocation;

		#region Constructors
		public Location()
		{
			StackTrace trace = new StackTrace(true);
			if (trace.FrameCount > 0)
			{
				// Frame 0 is this constructor itself, so the check below steps to frame 1, the
				// method that created the Location.
				MethodBase m = trace.GetFrame(0).GetMethod();

				// ignore constructor.
				if (m.Name == ".ctor" && m.DeclaringType.Name == "Location")
				{
					m = trace.GetFrame(1).GetMethod();
				}

				this.m_sLocation = String.Format("{0}: {1}", m.DeclaringType, m).Replace("+", ".");
			}
			else
			{
				m_sLocation = "Unknown";
			}
		}

		public Location(int nLevelIndex)
		{
			this.m_sLocation = GetLevel(nLevelIndex);
		}

		public Location(string sLocation)
		{
			m_sLocation = sLocation;
		}
		#endregion

		#region Utilities

		/// <summary>
		/// Lets a Location be passed where a string is expected, as the location filters require. A
		/// null Location throws here.
		/// </summary>
		public static implicit operator string(Location location)
		{
			return location.ToString();
		}

		// get location by level v.r.t current method.
		//
		public static string GetLevel(int nLevelIndex)
		{
			// Frame 0 is GetLevel itself, so GetLevel(1) names its direct caller and GetLevel(2)
			// names that caller's caller.
			StackTrace trace = new StackTrace(false);
			if (trace.FrameCount > nLevelIndex)
			{
				StackFrame frame = trace.GetFrame(nLevelIndex);
				return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
			}
			else
			{
				StackFrame frame = trace.GetFrame(trace.FrameCount - 1);
				return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
			}
		}

		public override string ToString()
		{
			return m_sLocation;
		}
		#endregion

		#region Attributes

		/// <summary>
		/// Frame 0 is this getter, so frame 1 is the method that reads Here. OneLevelUp,
		/// TwoLevelsUp and ThreeLevelsUp step one, two and three frames further out.
		/// </summary>
		public static string Here
		{
			get
			{
				StackTrace trace = new StackTrace(false);
				if (trace.FrameCount > 1)
				{
					StackFrame frame = trace.GetFrame(1);
					return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
				}
				else
				{
					StackFrame frame = trace.GetFrame(trace.FrameCount - 1);
					return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
				}
			}
		}

		public static string OneLevelUp
		{
			get
			{
				StackTrace trace = new StackTrace(false);
				if (trace.FrameCount > 2)
				{
					StackFrame frame = trace.GetFrame(2);
					return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
				}
				else
				{
					StackFrame frame = trace.GetFrame(trace.FrameCount - 1);
					return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
				}
			}
		}

		public static string TwoLevelsUp
		{
			get
			{
				StackTrace trace = new StackTrace(false);
				if (trace.FrameCount > 3)
				{
					StackFrame frame = trace.GetFrame(3);
					return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
				}
				else
				{
					StackFrame frame = trace.GetFrame(trace.FrameCount - 1);
					return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
				}
			}
		}

		public static string ThreeLevelsUp
		{
			get
			{
				StackTrace trace = new StackTrace(false);
				if (trace.FrameCount > 4)
				{
					StackFrame frame = trace.GetFrame(4);
					return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
				}
				else
				{
					StackFrame frame = trace.GetFrame(trace.FrameCount - 1);
					return (frame.GetMethod().DeclaringType.FullName + "." + frame.GetMethod().Name).Replace("+", ".");
				}
			}
		}

		#endregion
	}
}
