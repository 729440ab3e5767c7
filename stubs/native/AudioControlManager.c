/* Stand-in for the maker's AudioControlManager.dll (wave-in device names, not available here): the
 * wave-in devices come from AudioControlManager.ini (or the file that CONTROLLAYER_AUDIOCONTROLMANAGER_SETTINGS
 * names), one section per device display name, Online=0 for a device that is known but not plugged in.
 * As with waveIn on Windows, a device name is its display name cut to 31 characters. Strings are UTF-16. */
#include "settings.h"
#include <pthread.h>
#include <stdint.h>

#define MAX_DEVICE_NAME     31
#define MAX_STRING          259

typedef struct AUDIO_CTRL
{
    struct AUDIO_CTRL *pNext;
    char (*pDisplayNames)[256];
    int nDevices;
} AUDIO_CTRL;

static pthread_mutex_t g_mutex = PTHREAD_MUTEX_INITIALIZER;
static AUDIO_CTRL *g_pInstances = NULL;

static int IsInstance(AUDIO_CTRL *pThis)
{
    AUDIO_CTRL *p;

    for (p = g_pInstances; p != NULL; p = p->pNext)
    {
        if (p == pThis)
            return 1;
    }
    return 0;
}

/* UTF-8 -> UTF-16, at most nMax units (a pair is not split), NUL-terminated */
static int ToUtf16(const char *sz, uint16_t *wsz, int nMax)
{
    const unsigned char *p = (const unsigned char *)sz;
    int n = 0;

    while (*p != '\0')
    {
        uint32_t unChar;

        if (*p < 0x80)
        {
            unChar = *p;
            p += 1;
        }
        else if ((*p & 0xE0) == 0xC0 && p[1] != '\0')
        {
            unChar = ((p[0] & 0x1F) << 6) | (p[1] & 0x3F);
            p += 2;
        }
        else if ((*p & 0xF0) == 0xE0 && p[1] != '\0' && p[2] != '\0')
        {
            unChar = ((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
            p += 3;
        }
        else if ((*p & 0xF8) == 0xF0 && p[1] != '\0' && p[2] != '\0' && p[3] != '\0')
        {
            unChar = ((p[0] & 0x07) << 18) | ((p[1] & 0x3F) << 12) | ((p[2] & 0x3F) << 6) | (p[3] & 0x3F);
            p += 4;
        }
        else
        {
            unChar = '?';
            p += 1;
        }

        if (unChar >= 0x10000)
        {
            if (n + 2 > nMax)
                break;
            unChar -= 0x10000;
            wsz[n++] = (uint16_t)(0xD800 + (unChar >> 10));
            wsz[n++] = (uint16_t)(0xDC00 + (unChar & 0x3FF));
        }
        else
        {
            if (n + 1 > nMax)
                break;
            wsz[n++] = (uint16_t)unChar;
        }
    }
    wsz[n] = 0;
    return n;
}

static void ToUtf8(const uint16_t *wsz, char *sz, int nSize)
{
    int n = 0;

    for (; *wsz != 0; wsz++)
    {
        uint32_t unChar = *wsz;

        if (unChar >= 0xD800 && unChar < 0xDC00 && wsz[1] >= 0xDC00 && wsz[1] < 0xE000)
        {
            unChar = 0x10000 + ((unChar - 0xD800) << 10) + (wsz[1] - 0xDC00);
            wsz++;
        }

        if (unChar < 0x80 && n + 1 < nSize)
        {
            sz[n++] = (char)unChar;
        }
        else if (unChar < 0x800 && n + 2 < nSize)
        {
            sz[n++] = (char)(0xC0 | (unChar >> 6));
            sz[n++] = (char)(0x80 | (unChar & 0x3F));
        }
        else if (unChar < 0x10000 && unChar >= 0x800 && n + 3 < nSize)
        {
            sz[n++] = (char)(0xE0 | (unChar >> 12));
            sz[n++] = (char)(0x80 | ((unChar >> 6) & 0x3F));
            sz[n++] = (char)(0x80 | (unChar & 0x3F));
        }
        else if (unChar >= 0x10000 && n + 4 < nSize)
        {
            sz[n++] = (char)(0xF0 | (unChar >> 18));
            sz[n++] = (char)(0x80 | ((unChar >> 12) & 0x3F));
            sz[n++] = (char)(0x80 | ((unChar >> 6) & 0x3F));
            sz[n++] = (char)(0x80 | (unChar & 0x3F));
        }
        else
        {
            break;
        }
    }
    sz[n] = '\0';
}

static void DeviceName(const char *szDisplayName, uint16_t *wszDeviceName)
{
    ToUtf16(szDisplayName, wszDeviceName, MAX_DEVICE_NAME);
}

static int EnumDevices(AUDIO_CTRL *pThis, int bWhole)
{
    SETTINGS oSettings = { NULL, 0 };
    int i;

    free(pThis->pDisplayNames);
    pThis->pDisplayNames = NULL;
    pThis->nDevices = 0;

    if (!Settings_Load(&oSettings, "CONTROLLAYER_AUDIOCONTROLMANAGER_SETTINGS", "AudioControlManager.ini"))
        return 0;

    for (i = 0; i < oSettings.nCount; i++)
    {
        const char *szName = oSettings.pItems[i].szSection;
        char (*pNames)[256];

        if (oSettings.pItems[i].szKey[0] != '\0')
            continue;
        if (!bWhole && Settings_GetInt(&oSettings, szName, "Online", 1) == 0)
            continue;

        pNames = realloc(pThis->pDisplayNames, sizeof(*pNames) * (pThis->nDevices + 1));
        if (pNames == NULL)
            break;
        pThis->pDisplayNames = pNames;
        snprintf(pNames[pThis->nDevices], sizeof(*pNames), "%s", szName);
        pThis->nDevices++;
    }

    Settings_Free(&oSettings);
    return 1;
}

void *CreateInstance(void)
{
    AUDIO_CTRL *pThis = calloc(1, sizeof(AUDIO_CTRL));

    if (pThis != NULL)
    {
        pthread_mutex_lock(&g_mutex);
        pThis->pNext = g_pInstances;
        g_pInstances = pThis;
        pthread_mutex_unlock(&g_mutex);
    }
    return pThis;
}

/* the caller may call it twice (UnInit, then its finalizer) or with NULL: only a live instance is freed */
int UnInitialize(AUDIO_CTRL *pThis)
{
    AUDIO_CTRL **pp;

    pthread_mutex_lock(&g_mutex);
    for (pp = &g_pInstances; *pp != NULL; pp = &(*pp)->pNext)
    {
        if (*pp == pThis)
        {
            *pp = pThis->pNext;
            pthread_mutex_unlock(&g_mutex);
            free(pThis->pDisplayNames);
            free(pThis);
            return 1;
        }
    }
    pthread_mutex_unlock(&g_mutex);
    return 0;
}

int EnumWaveLineDeviceName(AUDIO_CTRL *pThis)
{
    int bResult = 0;

    pthread_mutex_lock(&g_mutex);
    if (IsInstance(pThis))
        bResult = EnumDevices(pThis, 0);
    pthread_mutex_unlock(&g_mutex);
    return bResult;
}

int EnumAllWaveLineDeviceName(AUDIO_CTRL *pThis)
{
    int bResult = 0;

    pthread_mutex_lock(&g_mutex);
    if (IsInstance(pThis))
        bResult = EnumDevices(pThis, 1);
    pthread_mutex_unlock(&g_mutex);
    return bResult;
}

int GetWaveInLineDeviceNum(AUDIO_CTRL *pThis, int *pnDevNum)
{
    int bResult = 0;

    pthread_mutex_lock(&g_mutex);
    if (IsInstance(pThis) && pnDevNum != NULL)
    {
        *pnDevNum = pThis->nDevices;
        bResult = 1;
    }
    pthread_mutex_unlock(&g_mutex);
    return bResult;
}

int GetWaveInLineDeviceName(AUDIO_CTRL *pThis, int nDevIndex, uint16_t *wszDeviceName)
{
    int bResult = 0;

    pthread_mutex_lock(&g_mutex);
    if (IsInstance(pThis) && wszDeviceName != NULL && nDevIndex >= 0 && nDevIndex < pThis->nDevices)
    {
        DeviceName(pThis->pDisplayNames[nDevIndex], wszDeviceName);
        bResult = 1;
    }
    pthread_mutex_unlock(&g_mutex);
    return bResult;
}

int GetWaveInLineDisplayName(AUDIO_CTRL *pThis, int nDevIndex, uint16_t *wszDisplayName)
{
    int bResult = 0;

    pthread_mutex_lock(&g_mutex);
    if (IsInstance(pThis) && wszDisplayName != NULL && nDevIndex >= 0 && nDevIndex < pThis->nDevices)
    {
        ToUtf16(pThis->pDisplayNames[nDevIndex], wszDisplayName, MAX_STRING);
        bResult = 1;
    }
    pthread_mutex_unlock(&g_mutex);
    return bResult;
}

int GetWaveInLineDeviceNameEx(AUDIO_CTRL *pThis, const uint16_t *wszDisplayName, uint16_t *wszDeviceName)
{
    char szDisplayName[1024];
    int bResult = 0;
    int i;

    if (wszDisplayName == NULL || wszDeviceName == NULL)
        return 0;
    ToUtf8(wszDisplayName, szDisplayName, sizeof(szDisplayName));

    pthread_mutex_lock(&g_mutex);
    for (i = 0; IsInstance(pThis) && i < pThis->nDevices; i++)
    {
        if (strcasecmp(pThis->pDisplayNames[i], szDisplayName) == 0)
        {
            DeviceName(pThis->pDisplayNames[i], wszDeviceName);
            bResult = 1;
            break;
        }
    }
    pthread_mutex_unlock(&g_mutex);
    return bResult;
}

int GetWaveInLineDisplayNameEx(AUDIO_CTRL *pThis, const uint16_t *wszDeviceName, uint16_t *wszDisplayName)
{
    char szDeviceName[1024];
    uint16_t wszName[MAX_DEVICE_NAME + 1];
    char szName[256];
    int bResult = 0;
    int i;

    if (wszDeviceName == NULL || wszDisplayName == NULL)
        return 0;
    ToUtf8(wszDeviceName, szDeviceName, sizeof(szDeviceName));

    pthread_mutex_lock(&g_mutex);
    for (i = 0; IsInstance(pThis) && i < pThis->nDevices; i++)
    {
        DeviceName(pThis->pDisplayNames[i], wszName);
        ToUtf8(wszName, szName, sizeof(szName));
        if (strcasecmp(szName, szDeviceName) == 0)
        {
            ToUtf16(pThis->pDisplayNames[i], wszDisplayName, MAX_STRING);
            bResult = 1;
            break;
        }
    }
    pthread_mutex_unlock(&g_mutex);
    return bResult;
}
