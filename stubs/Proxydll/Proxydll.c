/* Stand-in for the union-pay MIS-POS vendor library Proxydll.dll (used by Km_UnionPaysf through
 * DllImport). It plays the terminal: takes the 20-character request (2-char trade code, 12-digit
 * amount in cents, 6-char original serial), answers with a fixed-offset reply, and keeps its
 * trade journal in a file beside the config file it is given.
 * The "card" in the terminal is the CardNo= line of that config file (config.ini in AppDir);
 * without a config file the call fails (-1), like a terminal that is not set up.
 * Build: gcc -shared -fPIC -o Proxydll.dll Proxydll.c  (an ELF library under the DLL's name). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define REPLY_LEN 135

static void put(char *rsp, int off, const char *s, int width)
{
    int n = (int)strlen(s);
    memset(rsp + off, ' ', width);
    memcpy(rsp + off, s, n < width ? n : width);
}

static void unix_path(char *dst, const char *src, size_t size)
{
    size_t i;
    for (i = 0; src[i] && i + 1 < size; i++)
        dst[i] = src[i] == '\\' ? '/' : src[i];
    dst[i] = 0;
}

static int read_setting(const char *config, const char *key, char *value, size_t size)
{
    char line[256];
    size_t klen = strlen(key);
    FILE *f = fopen(config, "r");
    if (!f) return -1;
    value[0] = 0;
    while (fgets(line, sizeof line, f)) {
        if (strncmp(line, key, klen) == 0 && line[klen] == '=') {
            snprintf(value, size, "%s", line + klen + 1);
            value[strcspn(value, "\r\n")] = 0;
        }
    }
    fclose(f);
    return 0;
}

/* Finds the original sale of a void in the journal: 1 and its amount, or 0. */
static int find_sale(const char *journal, const char *serial, char *amount)
{
    char line[256], s[16], type[8], amt[16], card[32];
    int found = 0;
    FILE *f = fopen(journal, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "%15s %7s %15s %31s", s, type, amt, card) == 4 && strcmp(s, serial) == 0 && strcmp(type, "01") == 0) {
            strcpy(amount, amt);
            found = 1;
        }
    fclose(f);
    return found;
}

int PosProxyDoTradeSingleSTD(char **configfile, char **ptradereq, char *ptradersp)
{
    char config[512], journal[600], card[64], value[64], code[3], amount[13], org[16], serial[12];
    const char *req = *ptradereq, *resp = "00", *text = "APPROVED";
    char *slash;
    int count = 0;
    FILE *f;
    time_t now = time(NULL);
    char stamp[16];

    unix_path(config, *configfile, sizeof config);
    if (read_setting(config, "CardNo", card, sizeof card) != 0 || strlen(req) < 14)
        return -1;
    snprintf(journal, sizeof journal, "%s", config);
    slash = strrchr(journal, '/');
    strcpy(slash ? slash + 1 : journal, "pos_journal.txt");

    memcpy(code, req, 2); code[2] = 0;
    memcpy(amount, req + 2, 12); amount[12] = 0;
    snprintf(org, sizeof org, "%s", req + 14);
    org[strcspn(org, " ")] = 0;

    if (strcmp(code, "11") == 0) {
        if (!find_sale(journal, org, amount)) { resp = "25"; text = "ORIGINAL NOT FOUND"; }
    } else if (strcmp(code, "51") == 0) {
        read_setting(config, "Balance", value, sizeof value);
        snprintf(amount, sizeof amount, "%012ld", atol(value));
    } else if (strcmp(code, "01") != 0 && strcmp(code, "21") != 0 && strcmp(code, "91") != 0) {
        resp = "12"; text = "INVALID TRADE";
    }

    if ((f = fopen(journal, "r")) != NULL) {
        char line[256];
        while (fgets(line, sizeof line, f)) count++;
        fclose(f);
    }
    snprintf(serial, sizeof serial, "%06d", (count + 1) % 1000000);
    if (strcmp(resp, "00") == 0 && (f = fopen(journal, "a")) != NULL) {
        fprintf(f, "%s %s %s %s %s\n", serial, code, amount, card, org[0] ? org : "-");
        fclose(f);
    }

    strftime(stamp, sizeof stamp, "%m%d%H%M%S", localtime(&now));
    memset(ptradersp, ' ', REPLY_LEN);
    put(ptradersp, 0, code, 2);          /* trade code */
    put(ptradersp, 2, "00000001", 10);   /* terminal */
    put(ptradersp, 12, resp, 2);         /* response code */
    put(ptradersp, 14, serial, 6);       /* terminal serial */
    put(ptradersp, 20, stamp, 10);       /* MMDDhhmmss */
    put(ptradersp, 47, card, 20);        /* card number */
    put(ptradersp, 83, amount, 12);      /* amount in cents */
    put(ptradersp, 95, text, 40);        /* message */
    ptradersp[REPLY_LEN] = 0;
    return 0;
}
