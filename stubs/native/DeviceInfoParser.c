/* Stand-in for the maker's DeviceInfoParser.dll (the device feature table, not available here): the
 * features come from DeviceInfoParser.ini (or the file that CONTROLLAYER_DEVICEINFOPARSER_SETTINGS names), one
 * section per device, named by the PnP id part (e.g. vid_07ca&pid_0553) that the device's display name
 * contains; GetDeviceInfo answers the key of the first section found in the display name. */
#include "settings.h"

typedef struct
{
    SETTINGS oSettings;
} DEVICE_INFO_PARSER;

static int CopyString(char *szTarget, int nMaxSize, const char *szSource)
{
    if (szTarget == NULL || nMaxSize <= 0 || (int)strlen(szSource) >= nMaxSize)
        return 0;
    strcpy(szTarget, szSource);
    return 1;
}

static int ContainsNoCase(const char *szText, const char *szPart)
{
    size_t nLength = strlen(szPart);

    for (; *szText != '\0'; szText++)
    {
        if (strncasecmp(szText, szPart, nLength) == 0)
            return 1;
    }
    return 0;
}

void *CreateInstance(void)
{
    DEVICE_INFO_PARSER *pThis = calloc(1, sizeof(DEVICE_INFO_PARSER));

    if (pThis != NULL)
        Settings_Load(&pThis->oSettings, "CONTROLLAYER_DEVICEINFOPARSER_SETTINGS", "DeviceInfoParser.ini");
    return pThis;
}

void DisposeInstance(DEVICE_INFO_PARSER *pThis)
{
    if (pThis == NULL)
        return;

    Settings_Free(&pThis->oSettings);
    free(pThis);
}

int GetDeviceInfo(DEVICE_INFO_PARSER *pThis, const char *szDisplayName, const char *szKey, char *szValue, int nMaxSize)
{
    int i;

    if (pThis == NULL || szDisplayName == NULL || szKey == NULL)
        return 0;

    for (i = 0; i < pThis->oSettings.nCount; i++)
    {
        const char *szSection = pThis->oSettings.pItems[i].szSection;
        const char *szFound;

        if (pThis->oSettings.pItems[i].szKey[0] != '\0' || !ContainsNoCase(szDisplayName, szSection))
            continue;

        szFound = Settings_Get(&pThis->oSettings, szSection, szKey);
        return szFound != NULL ? CopyString(szValue, nMaxSize, szFound) : 0;
    }
    return 0;
}

int GetAllDevicePnpId(DEVICE_INFO_PARSER *pThis, char *szValue, int nMaxSize)
{
    char szList[8192] = "";
    int i;

    if (pThis == NULL)
        return 0;

    for (i = 0; i < pThis->oSettings.nCount; i++)
    {
        if (pThis->oSettings.pItems[i].szKey[0] != '\0')
            continue;

        if (szList[0] != '\0')
            strncat(szList, ",", sizeof(szList) - strlen(szList) - 1);
        strncat(szList, pThis->oSettings.pItems[i].szSection, sizeof(szList) - strlen(szList) - 1);
    }
    return CopyString(szValue, nMaxSize, szList);
}
