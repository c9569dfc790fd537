/*
 * Gives log targets a named mutex in m_Access; calling CreateMutex again closes the previous
 * mutex, and any process opening the same name shares the lock.
 */
using System;
using System.Threading;

namespace Zalverex.QClick.Logging
{
	public class LogTargetBase
	{
		protected void CreateMutex(string sName)
		{
            if (m_Access != null)
                m_Access.Close();

			m_Access = new Mutex(false, sName);
			if (m_Access==null)
				throw new Exception("Could not create an object of System.Threading.Mutex");
		}
		
		protected Mutex m_Access;
	}
}
