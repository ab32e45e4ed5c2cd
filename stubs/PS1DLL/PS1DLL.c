/* Stand-in for the scale vendor's PS1DLL.dll (Aclas PS1 price-computing scale library), built as
 * libPS1DLL.so for Mono's DllImport("PS1DLL.dll"). It has the entry points that the drivers
 * Aclas_PS1 (016) and AclasPS1X (021) call and talks to the scale on the serial port given to
 * openport in a plain line protocol (the vendor's own protocol is not known here):
 *   "W"  -> the scale answers one line with the weight, e.g. " 1.250KG"
 *   "T"  tare, "Z" zero, "PLU <line>" one line of a PLU file, each answered "OK".
 * Build: gcc -shared -fPIC -o libPS1DLL.so PS1DLL.c */
#include <fcntl.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

static int fd = -1;

void CreateComm(void) { }
void destoryComm(void) { }

void closeport(void)
{
    if (fd >= 0) close(fd);
    fd = -1;
}

int openport(const char *com, int baud) /* a pty takes no line speed */
{
    struct termios t;
    closeport();
    fd = open(com, O_RDWR | O_NOCTTY);
    if (fd < 0) return 0;
    tcgetattr(fd, &t);
    cfmakeraw(&t);
    tcsetattr(fd, TCSANOW, &t);
    return 1;
}

/* Sends one command line and reads the answer line (1 s timeout); NULL when none came. */
static char *ask(const char *cmd)
{
    char line[256];
    size_t n = 0;
    struct pollfd p = { fd, POLLIN, 0 };
    if (fd < 0 || write(fd, cmd, strlen(cmd)) < 0 || write(fd, "\r\n", 2) < 0) return NULL;
    while (n < sizeof line - 1 && poll(&p, 1, 1000) > 0 && read(fd, line + n, 1) == 1) {
        if (line[n] == '\n') break;
        if (line[n] != '\r') n++;
    }
    line[n] = 0;
    return n ? strdup(line) : NULL;
}

static int ok(char *answer)
{
    int r = answer && strcmp(answer, "OK") == 0;
    free(answer);
    return r;
}

char *GetWeight(void) { return ask("W"); }
int Peelskin(void) { return ok(ask("T")); }
int ClearZero(void) { return ok(ask("Z")); }

int DownLoadPlu(const char *fileName)
{
    char line[512], cmd[520];
    int r = 1;
    FILE *f = fopen(fileName, "r");
    if (!f) return 0;
    while (r && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!*line) continue;
        snprintf(cmd, sizeof cmd, "PLU %s", line);
        r = ok(ask(cmd));
    }
    fclose(f);
    return r;
}
