/*
 * Keeps a single on/off flag that callers read and change through the EnableTimer property.
 */
using Newtonsoft.Json;
using System.Web;

namespace Controllayer
{
    class CTimerStatusChecker
    {
        int m_nCount;
        bool m_bEnable;

        public CTimerStatusChecker()
        {

        }

        public bool EnableTimer
        {
            get
            {
                return m_bEnable;
            }

            set
            {
                m_bEnable = value;
            }
        }
    }
}
