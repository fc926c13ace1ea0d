/* A plain stand-in for the Windows CE device's coredll.dll, built as libcoredll.so so that
 * Mono loads it for "coredll.dll" and "coredll". The device is this machine: a CE path maps to
 * this machine's file system with '\' turned into '/' from the root, as MONO_IOMAP=all does. */
#include <errno.h>
#include <signal.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>

extern char **environ;

typedef struct
{
    uint32_t cbSize;
    uint32_t fMask;
    void *hwnd;
    const uint16_t *lpVerb;
    const uint16_t *lpFile;
    const uint16_t *lpParameters;
    const uint16_t *lpDirectory;
    int32_t nShow;
    void *hInstApp;
    void *lpIDList;
    void *lpClass;
    void *hkeyClass;
    uint32_t dwHotKey;
    void *hIcon;
    intptr_t hProcess;
} SHELLEXECUTEEX;

static void map_path(char *path)
{
    for (; *path; path++)
        if (*path == '\\')
            *path = '/';
}

/* UTF-16 to UTF-8; the result is malloc'd. */
static char *utf8(const uint16_t *text)
{
    size_t n = 0;
    while (text[n])
        n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80)
            *p++ = c;
        else if (c < 0x800)
            *p++ = 0xC0 | c >> 6, *p++ = 0x80 | (c & 0x3F);
        else if (c < 0x10000)
            *p++ = 0xE0 | c >> 12, *p++ = 0x80 | (c >> 6 & 0x3F), *p++ = 0x80 | (c & 0x3F);
        else
            *p++ = 0xF0 | c >> 18, *p++ = 0x80 | (c >> 12 & 0x3F), *p++ = 0x80 | (c >> 6 & 0x3F), *p++ = 0x80 | (c & 0x3F);
    }
    *p = 0;
    return out;
}

int SetSystemPowerState(void *state, uint32_t flags, uint32_t options)
{
    return 0;
}

void *LocalAlloc(uint32_t flags, uint32_t bytes)
{
    return (flags & 0x40) ? calloc(1, bytes) : malloc(bytes);
}

void *LocalFree(void *memory)
{
    free(memory);
    return NULL;
}

int SHGetSpecialFolderPath(void *hwnd, char *path, int csidl, int create)
{
    const char *folder;
    switch (csidl)
    {
    case 0: folder = "\\Windows\\Desktop"; break;
    case 2: folder = "\\Windows\\Start Menu\\Programs"; break;
    case 5: folder = "\\My Documents"; break;
    case 6: folder = "\\Windows\\Favorites"; break;
    case 7: folder = "\\Windows\\StartUp"; break;
    case 8: folder = "\\Windows\\Recent"; break;
    case 9: folder = "\\Windows\\SendTo"; break;
    case 20: folder = "\\Windows\\Fonts"; break;
    case 36: folder = "\\Windows"; break;
    case 38: folder = "\\Program Files"; break;
    default: errno = EINVAL; return 0;
    }
    strcpy(path, folder);
    return 1;
}

int ShellExecuteEx(SHELLEXECUTEEX *ex)
{
    char *file = utf8(ex->lpFile);
    char *parameters = ex->lpParameters ? utf8(ex->lpParameters) : calloc(1, 1);
    char *argv[strlen(parameters) / 2 + 3];
    int argc = 0;
    pid_t pid;
    map_path(file);
    argv[argc++] = file;
    for (char *arg = strtok(parameters, " "); arg; arg = strtok(NULL, " "))
        argv[argc++] = arg;
    argv[argc] = NULL;
    int started = posix_spawn(&pid, file, NULL, NULL, argv, environ) == 0;
    if (started && (ex->fMask & 0x40))
        ex->hProcess = pid;
    free(file);
    free(parameters);
    return started;
}

/* The process id serves as the handle while that process lives. */
void *OpenProcess(uint32_t access, int inherit, int id)
{
    if (id <= 0)
        return NULL;
    pid_t reaped = waitpid(id, NULL, WNOHANG);
    if (reaped == id || (reaped < 0 && kill(id, 0) != 0))
        return NULL;
    return (void *)(intptr_t)id;
}

int TerminateProcess(void *process, int exitCode)
{
    pid_t pid = (pid_t)(intptr_t)process;
    if (pid <= 0 || kill(pid, SIGKILL) != 0)
        return 0;
    waitpid(pid, NULL, 0);
    return 1;
}

int CloseHandle(void *handle)
{
    return 1;
}

int SHCreateShortcut(const char *shortcut, const char *target)
{
    char *path = strdup(shortcut);
    map_path(path);
    FILE *file = fopen(path, "w");
    free(path);
    if (!file)
        return 0;
    int written = fprintf(file, "%zu#%s", strlen(target), target) > 0;
    return fclose(file) == 0 && written;
}
