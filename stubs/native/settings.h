/* Shared by the native stand-ins in stubs/native (not the maker's code): reads their small INI
 * settings file, named by an environment variable or else lying beside the .so file. */
#ifndef STUB_SETTINGS_H
#define STUB_SETTINGS_H

#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct
{
    char szSection[256];
    char szKey[64];     /* "" marks the start of a section */
    char szValue[512];
} SETTING;

typedef struct
{
    SETTING *pItems;
    int nCount;
} SETTINGS;

static inline char *Settings_Trim(char *sz)
{
    char *szEnd;

    while (isspace((unsigned char)*sz))
        sz++;
    szEnd = sz + strlen(sz);
    while (szEnd > sz && isspace((unsigned char)szEnd[-1]))
        *--szEnd = '\0';
    return sz;
}

static inline void Settings_Free(SETTINGS *pSettings)
{
    free(pSettings->pItems);
    pSettings->pItems = NULL;
    pSettings->nCount = 0;
}

/* szEnvName names the file; else szFileName beside this .so. Answers 0 when unreadable. */
static inline int Settings_Load(SETTINGS *pSettings, const char *szEnvName, const char *szFileName)
{
    char szPath[4096];
    char szLine[1024];
    char szSection[256] = "";
    const char *szEnv = getenv(szEnvName);
    Dl_info oInfo;
    FILE *pFile;

    Settings_Free(pSettings);
    if (szEnv != NULL && szEnv[0] != '\0')
    {
        snprintf(szPath, sizeof(szPath), "%s", szEnv);
    }
    else if (dladdr((void *)Settings_Load, &oInfo) != 0 && oInfo.dli_fname != NULL)
    {
        const char *szSlash = strrchr(oInfo.dli_fname, '/');
        int nDirLength = szSlash != NULL ? (int)(szSlash - oInfo.dli_fname) : 1;

        snprintf(szPath, sizeof(szPath), "%.*s/%s", nDirLength, szSlash != NULL ? oInfo.dli_fname : ".", szFileName);
    }
    else
    {
        return 0;
    }

    pFile = fopen(szPath, "r");
    if (pFile == NULL)
        return 0;

    while (fgets(szLine, sizeof(szLine), pFile) != NULL)
    {
        char *sz = Settings_Trim(szLine);
        char *szEqual;
        SETTING *pItem;

        if (sz[0] == '\0' || sz[0] == ';' || sz[0] == '#')
            continue;

        pItem = realloc(pSettings->pItems, sizeof(SETTING) * (pSettings->nCount + 1));
        if (pItem == NULL)
            break;
        pSettings->pItems = pItem;
        pItem = &pSettings->pItems[pSettings->nCount];
        memset(pItem, 0, sizeof(SETTING));

        if (sz[0] == '[' && sz[strlen(sz) - 1] == ']')
        {
            sz[strlen(sz) - 1] = '\0';
            snprintf(szSection, sizeof(szSection), "%s", Settings_Trim(sz + 1));
            snprintf(pItem->szSection, sizeof(pItem->szSection), "%s", szSection);
            pSettings->nCount++;
        }
        else if ((szEqual = strchr(sz, '=')) != NULL && szSection[0] != '\0')
        {
            *szEqual = '\0';
            snprintf(pItem->szSection, sizeof(pItem->szSection), "%s", szSection);
            snprintf(pItem->szKey, sizeof(pItem->szKey), "%s", Settings_Trim(sz));
            snprintf(pItem->szValue, sizeof(pItem->szValue), "%s", Settings_Trim(szEqual + 1));
            pSettings->nCount++;
        }
    }

    fclose(pFile);
    return 1;
}

static inline const char *Settings_Get(const SETTINGS *pSettings, const char *szSection, const char *szKey)
{
    int i;

    for (i = 0; i < pSettings->nCount; i++)
    {
        const SETTING *pItem = &pSettings->pItems[i];

        if (pItem->szKey[0] != '\0' && strcasecmp(pItem->szSection, szSection) == 0 && strcasecmp(pItem->szKey, szKey) == 0)
            return pItem->szValue;
    }
    return NULL;
}

static inline int Settings_GetInt(const SETTINGS *pSettings, const char *szSection, const char *szKey, int nDefault)
{
    const char *szValue = Settings_Get(pSettings, szSection, szKey);

    return szValue != NULL ? atoi(szValue) : nDefault;
}

#endif
