/* Stand-in for the maker's DTVLib.dll (desktop capture, not available here): the monitors come from
 * DTVLib.ini (or the file that CONTROLLAYER_DTVLIB_SETTINGS names); while started, a thread delivers frames of the
 * set size and pixel format at the set rate to the callback. There is no screen here, so the frames
 * are black. The C++ members (ThisCall: `this` first) are mapped to these C names in Controllayer.dll.config. */
#include "settings.h"
#include <pthread.h>
#include <stdint.h>
#include <time.h>

#define AVM_DTC_EC_SUCCESS          0
#define AVM_DTC_EC_INVALID_PARAM    -2
#define AVM_DTC_EC_ERROR_STATE      -3
#define AVM_DTC_EC_OUTOFMEMORY      -4
#define AVM_DTC_EC_UNKNOWN_ERROR    -5

typedef struct
{
    int nMonitorRectTop;
    int nMonitorRectRight;
    int nMonitorRectBottom;
    int nMonitorRectLeft;
} RECT_AREA;

typedef struct
{
    char cDeviceName[256];
    int nIndex;
    int nWidth;
    int nHeight;
    RECT_AREA oRECTArea;
} MONITOR_INFO;

typedef struct
{
    int nVersion;
    int nOutputWidth;
    int nOutputHeight;
    int nPixelFormat;       /* 0 YUY2, 1 ARGB, else NV12 */
    int nFramerate;         /* frames per 100 seconds */
} VIDEO_SETTING;

typedef struct
{
    int nWidth;
    int nHeight;
    int nStride;
    int nPixelFormat;
} VIDEO_SAMPLEINFO;

typedef int (*VIDEO_CALLBACK)(VIDEO_SAMPLEINFO oInfo, uint8_t *pData, int32_t lLength, int64_t tRefTime, int nId);

typedef struct
{
    pthread_mutex_t mutex;
    pthread_cond_t cond;
    int bInit;
    MONITOR_INFO *pMonitors;
    int *pFrequency;
    int nMonitors;
    int nMainMonitor;
    char szCaptureMonitor[256];
    VIDEO_SETTING oSetting;
    int bCaptureCursor;
    VIDEO_CALLBACK pfnCallback;
    int nCallbackId;
    int bStarted;
    pthread_t thread;
} DTV;

static int LoadMonitors(DTV *pThis)
{
    SETTINGS oSettings = { NULL, 0 };
    int i;

    free(pThis->pMonitors);
    free(pThis->pFrequency);
    pThis->pMonitors = NULL;
    pThis->pFrequency = NULL;
    pThis->nMonitors = 0;
    pThis->nMainMonitor = 0;

    if (!Settings_Load(&oSettings, "CONTROLLAYER_DTVLIB_SETTINGS", "DTVLib.ini"))
        return AVM_DTC_EC_UNKNOWN_ERROR;

    for (i = 0; i < oSettings.nCount; i++)
    {
        const char *szName = oSettings.pItems[i].szSection;
        MONITOR_INFO *pMonitor;
        int *pFrequency;
        int nLeft;
        int nTop;

        if (oSettings.pItems[i].szKey[0] != '\0')
            continue;

        pMonitor = realloc(pThis->pMonitors, sizeof(MONITOR_INFO) * (pThis->nMonitors + 1));
        if (pMonitor == NULL)
            break;
        pThis->pMonitors = pMonitor;
        pFrequency = realloc(pThis->pFrequency, sizeof(int) * (pThis->nMonitors + 1));
        if (pFrequency == NULL)
            break;
        pThis->pFrequency = pFrequency;

        pMonitor = &pThis->pMonitors[pThis->nMonitors];
        memset(pMonitor, 0, sizeof(MONITOR_INFO));
        snprintf(pMonitor->cDeviceName, sizeof(pMonitor->cDeviceName), "%s", szName);
        nLeft = Settings_GetInt(&oSettings, szName, "Left", 0);
        nTop = Settings_GetInt(&oSettings, szName, "Top", 0);
        pMonitor->nIndex = pThis->nMonitors;
        pMonitor->nWidth = Settings_GetInt(&oSettings, szName, "Width", 0);
        pMonitor->nHeight = Settings_GetInt(&oSettings, szName, "Height", 0);
        pMonitor->oRECTArea.nMonitorRectLeft = nLeft;
        pMonitor->oRECTArea.nMonitorRectTop = nTop;
        pMonitor->oRECTArea.nMonitorRectRight = nLeft + pMonitor->nWidth;
        pMonitor->oRECTArea.nMonitorRectBottom = nTop + pMonitor->nHeight;
        pThis->pFrequency[pThis->nMonitors] = Settings_GetInt(&oSettings, szName, "Frequency", 60);
        if (Settings_GetInt(&oSettings, szName, "Main", 0) != 0)
            pThis->nMainMonitor = pThis->nMonitors;
        pThis->nMonitors++;
    }

    Settings_Free(&oSettings);
    return pThis->nMonitors > 0 ? AVM_DTC_EC_SUCCESS : AVM_DTC_EC_UNKNOWN_ERROR;
}

static int FindMonitor(DTV *pThis, const char *szName)
{
    int i;

    for (i = 0; i < pThis->nMonitors; i++)
    {
        if (strcasecmp(pThis->pMonitors[i].cDeviceName, szName) == 0)
            return i;
    }
    return -1;
}

static int64_t NowIn100ns(void)
{
    struct timespec oNow;

    clock_gettime(CLOCK_MONOTONIC, &oNow);
    return (int64_t)oNow.tv_sec * 10000000 + oNow.tv_nsec / 100;
}

static void *FrameThread(void *pParam)
{
    DTV *pThis = pParam;
    uint8_t *pFrame = NULL;
    int32_t lFrameLength = 0;
    int nFrameFormat = -1;
    int64_t tStart = NowIn100ns();
    int64_t tNext = tStart;

    pthread_mutex_lock(&pThis->mutex);
    while (pThis->bStarted)
    {
        VIDEO_SETTING oSetting = pThis->oSetting;
        VIDEO_CALLBACK pfnCallback = pThis->pfnCallback;
        int nId = pThis->nCallbackId;
        int bHasMonitor = FindMonitor(pThis, pThis->szCaptureMonitor) >= 0;
        struct timespec oWake;
        int64_t tFrame;

        pthread_mutex_unlock(&pThis->mutex);

        if (bHasMonitor && pfnCallback != NULL && oSetting.nOutputWidth > 0 && oSetting.nOutputHeight > 0)
        {
            VIDEO_SAMPLEINFO oInfo;
            int32_t lLength;
            int i;

            oInfo.nWidth = oSetting.nOutputWidth;
            oInfo.nHeight = oSetting.nOutputHeight;
            oInfo.nPixelFormat = oSetting.nPixelFormat;
            if (oSetting.nPixelFormat == 0)
            {
                oInfo.nStride = oInfo.nWidth * 2;
                lLength = oInfo.nStride * oInfo.nHeight;
            }
            else if (oSetting.nPixelFormat == 1)
            {
                oInfo.nStride = oInfo.nWidth * 4;
                lLength = oInfo.nStride * oInfo.nHeight;
            }
            else
            {
                oInfo.nStride = oInfo.nWidth;
                lLength = oInfo.nStride * oInfo.nHeight * 3 / 2;
            }

            if (lLength != lFrameLength || oSetting.nPixelFormat != nFrameFormat)
            {
                free(pFrame);
                pFrame = malloc(lLength);
                lFrameLength = pFrame != NULL ? lLength : 0;
                nFrameFormat = oSetting.nPixelFormat;

                /* black: YUY2 Y=16 U=V=128, ARGB opaque, NV12 Y plane 16 then UV plane 128 */
                if (pFrame != NULL)
                {
                    if (oSetting.nPixelFormat == 0)
                    {
                        for (i = 0; i < lLength; i += 2)
                        {
                            pFrame[i] = 0x10;
                            pFrame[i + 1] = 0x80;
                        }
                    }
                    else if (oSetting.nPixelFormat == 1)
                    {
                        for (i = 0; i < lLength; i += 4)
                        {
                            pFrame[i] = 0;
                            pFrame[i + 1] = 0;
                            pFrame[i + 2] = 0;
                            pFrame[i + 3] = 0xFF;
                        }
                    }
                    else
                    {
                        memset(pFrame, 0x10, oInfo.nStride * oInfo.nHeight);
                        memset(pFrame + oInfo.nStride * oInfo.nHeight, 0x80, lLength - oInfo.nStride * oInfo.nHeight);
                    }
                }
            }

            if (pFrame != NULL)
            {
                pfnCallback(oInfo, pFrame, lLength, NowIn100ns() - tStart, nId);
            }
        }

        tFrame = oSetting.nFramerate > 0 ? (int64_t)1000000000 / oSetting.nFramerate : 1000000;
        tNext += tFrame;
        if (tNext < NowIn100ns())
            tNext = NowIn100ns();

        clock_gettime(CLOCK_REALTIME, &oWake);
        {
            int64_t tWait = (tNext - NowIn100ns()) * 100 + oWake.tv_nsec;

            oWake.tv_sec += tWait / 1000000000;
            oWake.tv_nsec = tWait % 1000000000;
        }

        pthread_mutex_lock(&pThis->mutex);
        if (pThis->bStarted)
            pthread_cond_timedwait(&pThis->cond, &pThis->mutex, &oWake);
    }
    pthread_mutex_unlock(&pThis->mutex);

    free(pFrame);
    return NULL;
}

void *CreateDtv(void)
{
    DTV *pThis = calloc(1, sizeof(DTV));

    if (pThis != NULL)
    {
        pthread_mutex_init(&pThis->mutex, NULL);
        pthread_cond_init(&pThis->cond, NULL);
    }
    return pThis;
}

int CDtvClass_Stop(DTV *pThis)
{
    pthread_t thread;

    if (pThis == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    if (!pThis->bStarted)
    {
        pthread_mutex_unlock(&pThis->mutex);
        return AVM_DTC_EC_SUCCESS;
    }
    pThis->bStarted = 0;
    thread = pThis->thread;
    pthread_cond_broadcast(&pThis->cond);
    pthread_mutex_unlock(&pThis->mutex);

    if (pthread_equal(thread, pthread_self()))
        pthread_detach(thread);
    else
        pthread_join(thread, NULL);
    return AVM_DTC_EC_SUCCESS;
}

int CDtvClass_UninitDTV(DTV *pThis)
{
    if (pThis == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    CDtvClass_Stop(pThis);
    pthread_mutex_lock(&pThis->mutex);
    free(pThis->pMonitors);
    free(pThis->pFrequency);
    pThis->pMonitors = NULL;
    pThis->pFrequency = NULL;
    pThis->nMonitors = 0;
    pThis->szCaptureMonitor[0] = '\0';
    pThis->bInit = 0;
    pthread_mutex_unlock(&pThis->mutex);
    return AVM_DTC_EC_SUCCESS;
}

void DisposeDtv(DTV *pThis)
{
    if (pThis == NULL)
        return;

    CDtvClass_UninitDTV(pThis);
    pthread_cond_destroy(&pThis->cond);
    pthread_mutex_destroy(&pThis->mutex);
    free(pThis);
}

int CDtvClass_InitDTV(DTV *pThis)
{
    int nResult;

    if (pThis == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    nResult = LoadMonitors(pThis);
    if (nResult == AVM_DTC_EC_SUCCESS)
    {
        pThis->bInit = 1;
        pThis->oSetting.nVersion = 1;
        pThis->oSetting.nOutputWidth = pThis->pMonitors[pThis->nMainMonitor].nWidth;
        pThis->oSetting.nOutputHeight = pThis->pMonitors[pThis->nMainMonitor].nHeight;
        pThis->oSetting.nPixelFormat = 0;
        pThis->oSetting.nFramerate = pThis->pFrequency[pThis->nMainMonitor] * 100;
    }
    pthread_mutex_unlock(&pThis->mutex);
    return nResult;
}

int CDtvClass_RefreshMonitorsInfo(DTV *pThis, int *pnMonitorsCount)
{
    int nResult;

    if (pThis == NULL || pnMonitorsCount == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    nResult = pThis->bInit ? LoadMonitors(pThis) : AVM_DTC_EC_ERROR_STATE;
    *pnMonitorsCount = pThis->nMonitors;
    pthread_mutex_unlock(&pThis->mutex);
    return nResult;
}

int CDtvClass_GetMonitorsInfoByIndex(DTV *pThis, int nIndex, MONITOR_INFO *pMonitorInfo)
{
    int nResult = AVM_DTC_EC_SUCCESS;

    if (pThis == NULL || pMonitorInfo == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    if (!pThis->bInit)
        nResult = AVM_DTC_EC_ERROR_STATE;
    else if (nIndex < 0 || nIndex >= pThis->nMonitors)
        nResult = AVM_DTC_EC_INVALID_PARAM;
    else
        *pMonitorInfo = pThis->pMonitors[nIndex];
    pthread_mutex_unlock(&pThis->mutex);
    return nResult;
}

int CDtvClass_GetMainMonitorsInfo(DTV *pThis, MONITOR_INFO *pMonitorInfo)
{
    if (pThis == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    return CDtvClass_GetMonitorsInfoByIndex(pThis, pThis->nMainMonitor, pMonitorInfo);
}

int CDtvClass_GetDtvVideoOutputInfo(DTV *pThis, VIDEO_SETTING *pSetting)
{
    int nResult = AVM_DTC_EC_SUCCESS;

    if (pThis == NULL || pSetting == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    if (!pThis->bInit)
        nResult = AVM_DTC_EC_ERROR_STATE;
    else
        *pSetting = pThis->oSetting;
    pthread_mutex_unlock(&pThis->mutex);
    return nResult;
}

static int SetCaptureMonitor(DTV *pThis, int nIndex, VIDEO_SETTING oSetting)
{
    MONITOR_INFO *pMonitor = &pThis->pMonitors[nIndex];

    snprintf(pThis->szCaptureMonitor, sizeof(pThis->szCaptureMonitor), "%s", pMonitor->cDeviceName);
    if (oSetting.nOutputWidth <= 0 || oSetting.nOutputHeight <= 0)
    {
        oSetting.nOutputWidth = pMonitor->nWidth;
        oSetting.nOutputHeight = pMonitor->nHeight;
    }
    if (oSetting.nFramerate <= 0)
        oSetting.nFramerate = pThis->pFrequency[nIndex] * 100;
    pThis->oSetting = oSetting;
    return AVM_DTC_EC_SUCCESS;
}

int CDtvClass_SetCaptureMonitorByDeviceName(DTV *pThis, const char *szDeviceName, VIDEO_SETTING oSetting)
{
    int nResult;
    int nIndex;

    if (pThis == NULL || szDeviceName == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    nIndex = FindMonitor(pThis, szDeviceName);
    if (!pThis->bInit)
        nResult = AVM_DTC_EC_ERROR_STATE;
    else if (nIndex < 0)
        nResult = AVM_DTC_EC_INVALID_PARAM;
    else
        nResult = SetCaptureMonitor(pThis, nIndex, oSetting);
    pthread_mutex_unlock(&pThis->mutex);
    return nResult;
}

int CDtvClass_SetCaptureMonitorByIndex(DTV *pThis, int nIndex, VIDEO_SETTING oSetting)
{
    int nResult;

    if (pThis == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    if (!pThis->bInit)
        nResult = AVM_DTC_EC_ERROR_STATE;
    else if (nIndex < 0 || nIndex >= pThis->nMonitors)
        nResult = AVM_DTC_EC_INVALID_PARAM;
    else
        nResult = SetCaptureMonitor(pThis, nIndex, oSetting);
    pthread_mutex_unlock(&pThis->mutex);
    return nResult;
}

int CDtvClass_EnableCaptureCursor(DTV *pThis, int nOnOff)
{
    if (pThis == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    pThis->bCaptureCursor = nOnOff != 0;
    pthread_mutex_unlock(&pThis->mutex);
    return AVM_DTC_EC_SUCCESS;
}

int CDtvClass_SetCallback(DTV *pThis, VIDEO_CALLBACK pfnCallback, int nId)
{
    if (pThis == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    pThis->pfnCallback = pfnCallback;
    pThis->nCallbackId = nId;
    pthread_mutex_unlock(&pThis->mutex);
    return AVM_DTC_EC_SUCCESS;
}

int CDtvClass_Start(DTV *pThis)
{
    int nResult = AVM_DTC_EC_SUCCESS;

    if (pThis == NULL)
        return AVM_DTC_EC_INVALID_PARAM;

    pthread_mutex_lock(&pThis->mutex);
    if (!pThis->bInit || pThis->szCaptureMonitor[0] == '\0' || pThis->bStarted)
    {
        nResult = AVM_DTC_EC_ERROR_STATE;
    }
    else
    {
        pThis->bStarted = 1;
        if (pthread_create(&pThis->thread, NULL, FrameThread, pThis) != 0)
        {
            pThis->bStarted = 0;
            nResult = AVM_DTC_EC_OUTOFMEMORY;
        }
    }
    pthread_mutex_unlock(&pThis->mutex);
    return nResult;
}
