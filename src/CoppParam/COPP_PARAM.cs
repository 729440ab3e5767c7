using System;
using System.Collections.Generic; //List
using System.Runtime.InteropServices; //for interop
using System.Threading; //for thread
using GraphManagerLib; // for interop
using System.Windows.Media; // for color
using System.Windows;
using System.Drawing; //for Onscreen
using InfoTracker; //CAVerDebug

namespace Controllayer.CoppParam
{
	/// <summary>
	/// Progress flags for COPP setup. All start false, and pDrmData starts as a null pointer.
	/// </summary>
	class COPP_PARAM
	{
		public bool bIsCoppInitialized = false;
		public bool bIsCertificateChainChecked = false;
		public bool bIsCoppSessionStarted = false;
        public uint unCoppConnectorType;
        public IntPtr pDrmData = IntPtr.Zero;
	}
}
