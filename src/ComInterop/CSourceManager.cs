/*
 * Exposes the ISourceManager side of the same COM object a CSourceGraph holds, returning false
 * when the interface is missing or a call throws (the exception is logged). The constructor copies
 * the graph's interface reference once, so the CSourceGraph must have created its object before
 * this wrapper is built. CoCreateInstance then casts that reference to ISourceManager, which on a
 * COM object queries for the interface. Until it yields a non-null manager, every other method
 * returns false without calling anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using InfoTracker;
using GraphManagerLib; //for interop 	
using Controllayer.ComInterop;
namespace Controllayer.ComInterop
{
	public sealed class CSourceManager
	{
		protected ISourceManager m_iSourceManager;
		protected ISourceGraph m_iSourceGraph;
		///////////////////////////////////////////////////////////////////////
		// construction / destruction
		///////////////////////////////////////////////////////////////////////
		public CSourceManager(CSourceGraph sourceGraph)
		{
			// A null sourceGraph throws NullReferenceException here. A graph object created later
			// in CSourceGraph is not seen, because only the current reference is copied.
			m_iSourceGraph = sourceGraph.GetInterface;
		}
		///////////////////////////////////////////////////////////////////////
		// public methods
		///////////////////////////////////////////////////////////////////////
		public bool CoCreateInstance()
		{
			bool ret = false;
			try
			{
				// The cast is done once; later calls keep the first manager and return true.
				if (m_iSourceManager == null)
				{
					// Casting a null graph reference yields null, so the method still returns true
					// while every other method keeps returning false. An object lacking the
					// interface throws InvalidCastException, which the catch turns into false.
					m_iSourceManager = (ISourceManager)m_iSourceGraph;
				}
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[CoCreateInstance]:{0}", e);
			}
			return ret; 
		}
		public bool CaptureImage(string strFileName)
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.CaptureImage(strFileName);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[CaptureImage]:{0}", e);
			}
			return ret;
		}
		public bool SetPipeSourceID(uint unPipeID)
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.SetPipeSourceID(unPipeID);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[SetPipeSourceID]:{0}", e);
			}
			return ret;
		}
		public bool GetPipeSourceID(ref uint unPipeID)
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.GetPipeSourceID(out unPipeID);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[GetPipeSourceID]:{0}", e);
			}
			return ret;
		}
		public bool GetSourceManagerParam(uint unParamType, ref AVSourceManagerParam objSourceParam)
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				// Passed by ref so the COM call fills the caller's AVSourceManagerParam in place.
				m_iSourceManager.GetSourceManagerParam(unParamType, ref objSourceParam);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[GetSourceManagerParam]:{0}", e);
			}
			return ret;
		}
		public bool InitializeCopp()
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.InitializeCopp();
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[InitializeCopp]:{0}", e);
			}
			return ret;
		}

		public bool PowerResume(AVSharedInfo objShareInfo)
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.PowerResume(objShareInfo);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[PowerResume]:{0}", e);
			}
			return ret;
		}
		public bool PowerSuspend()
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.PowerSuspend();
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[PowerSuspend]:{0}", e);
			}
			return ret;
		}
		public bool QuerySourceFuncSupported(uint unParamType, ref bool bSupport)
		{
            bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				int nbSupport = 0;
				m_iSourceManager.QuerySourceFuncSupported(unParamType, out nbSupport);
				// Any nonzero answer becomes true; bSupport is assigned only when the query
				// returns without throwing.
				bSupport = Convert.ToBoolean(nbSupport);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[QuerySourceFuncSupported]:{0}", e);
			}
			return ret;
		}
		public bool SetSourceManagerParam(uint unParamType, AVSourceManagerParam objSourceParam)
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.SetSourceManagerParam(unParamType, objSourceParam);
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[SetSourceManagerParam]:{0}", e);
			}
			return ret;
		}

		public bool StartCoppSession()
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.StartCoppSession();
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[StartCoppSession]:{0}", e);
			}
			return ret;
		}

		public bool UnInitializeCopp()
		{
			bool ret = false;
			if (m_iSourceManager == null)
			{
				return ret;
			}
			try
			{
				m_iSourceManager.UnInitializeCopp();
				ret = true;
			}
			catch (Exception e)
			{
				CAVerDebug.Log("+:[UnInitializeCopp]:{0}", e);
			}
			return ret;
		}		
	}
}
