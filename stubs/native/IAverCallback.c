/* Stand-in for the maker's IAverCallback.dll (the RECentral service's callback channel, not available
 * here): CreateConnectionCSharp connects to 127.0.0.1:<port that AVerLogin.Login answered> and a reader
 * thread hands each line the service stand-in (stubs/GraphServer/AVerLogin.cs) sends to the registered
 * callbacks. One tab-separated line per message:
 *   CLICK <UnID> <PnpID> <Reserved> | PLUG <UnID> <PnpID> <1|0> <Reserved> | ALIVE <UnID> <Reserved> */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

typedef int (*CLICK_CALLBACK)(const char *szUnID, const char *szPnpID, const char *szReserved);
typedef int (*PLUG_CALLBACK)(const char *szUnID, const char *szPnpID, int bIsPlug, const char *szReserved);
typedef int (*ALIVE_CALLBACK)(const char *szUnID, const char *szReserved);

typedef struct
{
    pthread_mutex_t mutex;
    CLICK_CALLBACK pfnClick;
    PLUG_CALLBACK pfnPlug;
    ALIVE_CALLBACK pfnAlive;
    int nSocket;
    pthread_t thread;
    int bReleased;      /* released from a callback: the reader thread frees the handler when it ends */
} CALLBACK_HANDLER;

#define MAX_FIELDS  5

static void Dispatch(CALLBACK_HANDLER *pThis, char *szLine)
{
    char *pFields[MAX_FIELDS] = { "", "", "", "", "" };
    int nFields = 0;
    CLICK_CALLBACK pfnClick;
    PLUG_CALLBACK pfnPlug;
    ALIVE_CALLBACK pfnAlive;

    while (nFields < MAX_FIELDS)
    {
        char *szTab = strchr(szLine, '\t');

        pFields[nFields++] = szLine;
        if (szTab == NULL)
            break;
        *szTab = '\0';
        szLine = szTab + 1;
    }

    pthread_mutex_lock(&pThis->mutex);
    pfnClick = pThis->pfnClick;
    pfnPlug = pThis->pfnPlug;
    pfnAlive = pThis->pfnAlive;
    pthread_mutex_unlock(&pThis->mutex);

    if (strcmp(pFields[0], "CLICK") == 0 && pfnClick != NULL)
        pfnClick(pFields[1], pFields[2], pFields[3]);
    else if (strcmp(pFields[0], "PLUG") == 0 && pfnPlug != NULL)
        pfnPlug(pFields[1], pFields[2], atoi(pFields[3]) != 0, pFields[4]);
    else if (strcmp(pFields[0], "ALIVE") == 0 && pfnAlive != NULL)
        pfnAlive(pFields[1], pFields[2]);
}

static void *ReaderThread(void *pParam)
{
    CALLBACK_HANDLER *pThis = pParam;
    char szBuffer[4096];
    int nUsed = 0;

    for (;;)
    {
        char *szEnd;
        ssize_t nRead = recv(pThis->nSocket, szBuffer + nUsed, sizeof(szBuffer) - 1 - nUsed, 0);

        if (nRead <= 0 || pThis->bReleased)
            break;
        nUsed += (int)nRead;
        szBuffer[nUsed] = '\0';

        while (!pThis->bReleased && (szEnd = strchr(szBuffer, '\n')) != NULL)
        {
            int nLine = (int)(szEnd - szBuffer) + 1;

            *szEnd = '\0';
            if (szEnd > szBuffer && szEnd[-1] == '\r')
                szEnd[-1] = '\0';
            Dispatch(pThis, szBuffer);
            memmove(szBuffer, szBuffer + nLine, nUsed - nLine + 1);
            nUsed -= nLine;
        }

        if (nUsed == (int)sizeof(szBuffer) - 1)
            nUsed = 0;
    }

    if (pThis->bReleased)
    {
        close(pThis->nSocket);
        pthread_mutex_destroy(&pThis->mutex);
        free(pThis);
    }
    return NULL;
}

void *GenerateCallbackHandler(void)
{
    CALLBACK_HANDLER *pThis = calloc(1, sizeof(CALLBACK_HANDLER));

    if (pThis != NULL)
    {
        pthread_mutex_init(&pThis->mutex, NULL);
        pThis->nSocket = -1;
    }
    return pThis;
}

int SetClickCallback(CALLBACK_HANDLER *pThis, CLICK_CALLBACK pfnCallback)
{
    if (pThis == NULL)
        return 0;

    pthread_mutex_lock(&pThis->mutex);
    pThis->pfnClick = pfnCallback;
    pthread_mutex_unlock(&pThis->mutex);
    return 1;
}

int SetPlugCallback(CALLBACK_HANDLER *pThis, PLUG_CALLBACK pfnCallback)
{
    if (pThis == NULL)
        return 0;

    pthread_mutex_lock(&pThis->mutex);
    pThis->pfnPlug = pfnCallback;
    pthread_mutex_unlock(&pThis->mutex);
    return 1;
}

int SetServiceIsAliveCallback(CALLBACK_HANDLER *pThis, ALIVE_CALLBACK pfnCallback)
{
    if (pThis == NULL)
        return 0;

    pthread_mutex_lock(&pThis->mutex);
    pThis->pfnAlive = pfnCallback;
    pthread_mutex_unlock(&pThis->mutex);
    return 1;
}

int CreateConnectionCSharp(int nPort, CALLBACK_HANDLER *pThis)
{
    struct sockaddr_in oAddress;
    int nSocket;

    if (pThis == NULL || nPort <= 0 || nPort > 65535 || pThis->nSocket >= 0)
        return 0;

    nSocket = socket(AF_INET, SOCK_STREAM, 0);
    if (nSocket < 0)
        return 0;

    memset(&oAddress, 0, sizeof(oAddress));
    oAddress.sin_family = AF_INET;
    oAddress.sin_port = htons((unsigned short)nPort);
    oAddress.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    if (connect(nSocket, (struct sockaddr *)&oAddress, sizeof(oAddress)) != 0)
    {
        close(nSocket);
        return 0;
    }

    pThis->nSocket = nSocket;
    if (pthread_create(&pThis->thread, NULL, ReaderThread, pThis) != 0)
    {
        close(nSocket);
        pThis->nSocket = -1;
        return 0;
    }
    return 1;
}

int ReleaseCallbackHandler(CALLBACK_HANDLER *pThis)
{
    if (pThis == NULL)
        return 0;

    if (pThis->nSocket >= 0)
    {
        shutdown(pThis->nSocket, SHUT_RDWR);
        if (pthread_equal(pThis->thread, pthread_self()))
        {
            pThis->bReleased = 1;
            pthread_detach(pThis->thread);
            return 1;
        }
        pthread_join(pThis->thread, NULL);
        close(pThis->nSocket);
    }
    pthread_mutex_destroy(&pThis->mutex);
    free(pThis);
    return 1;
}
