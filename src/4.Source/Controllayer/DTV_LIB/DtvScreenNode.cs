using DTVLIB;
using GraphManagerLib;
using InfoTracker;
using System;

namespace Controllayer.DTV_LIB
{
    internal struct RECT
    {
        internal int Left;
        internal int Top;
        internal int Right;
        internal int Bottom;

        public override string ToString()
        {
            string log = string.Format("Left = {0}, Top = {1}, Right = {2}, Bottom ={3}",
                                       Left, Top, Right, Bottom);
            return log;
        }


        internal int Width
        {
            get { return Math.Abs(Right - Left); }
        }

        internal int Height
        {
            get { return Math.Abs(Bottom - Top); }
        }
    }
}
