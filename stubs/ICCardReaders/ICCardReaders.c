/* Stand-in for the IC card reader vendor DLLs that 034's card operators load at run time
 * (BaseCardOperator/DLD): mwrf32.dll, mwrf32MH.dll, mwhrf_bj.dll (Mifare M1 "rf_*" API),
 * Mwic_32.dll (SLE4442 "ic_*"/"*_4442" API), YLE280_API.dll (YLE280 M1 API) and HCE300_API.dll
 * (magnetic stripe). One source, built once per DLL name as an ELF library.
 * The reader holds one card at a time: the card named in $ICCARD_DIR/present (default
 * /tmp/iccard); no name means no card. Each card lives in $ICCARD_DIR/<name>.card: 16 sectors x
 * 4 blocks of 16 bytes (trailers hold key A, access bits, key B; a new card has keys FFFFFFFFFFFF),
 * 256 bytes of 4442 memory with its 3-byte code (new: FFFFFF), and three magnetic tracks.
 * Keys are checked on authentication; blocks of a sector can be read/written only after it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    unsigned char m1[1024];
    unsigned char mem[256];
    unsigned char psc[3];
    char track[3][112];
} card_t;

static card_t card;
static char card_name[128];
static unsigned char keys[3][16][6];
static int auth_sector = -1, psc_ok = 0, hce_open = 0;

static const char *dir(void)
{
    const char *d = getenv("ICCARD_DIR");
    return d && *d ? d : "/tmp/iccard";
}

/* Loads the card on the reader; 0 when there is none. */
static int load_card(void)
{
    char path[512];
    FILE *f;
    int i;
    snprintf(path, sizeof path, "%s/present", dir());
    card_name[0] = 0;
    if ((f = fopen(path, "r")) != NULL) {
        if (!fgets(card_name, sizeof card_name, f)) card_name[0] = 0;
        fclose(f);
    }
    card_name[strcspn(card_name, " \r\n")] = 0;
    if (!card_name[0]) return 0;
    snprintf(path, sizeof path, "%s/%s.card", dir(), card_name);
    if ((f = fopen(path, "rb")) != NULL && fread(&card, sizeof card, 1, f) == 1) {
        fclose(f);
        return 1;
    }
    if (f) fclose(f);
    memset(&card, 0, sizeof card);
    for (i = 0; i < 16; i++) {
        unsigned char *t = card.m1 + (i * 4 + 3) * 16;
        memset(t, 0xff, 16);
        t[6] = 0xff; t[7] = 0x07; t[8] = 0x80; t[9] = 0x69;
    }
    memset(card.psc, 0xff, 3);
    return 1;
}

static int save_card(void)
{
    char path[512];
    FILE *f;
    snprintf(path, sizeof path, "%s/%s.card", dir(), card_name);
    if ((f = fopen(path, "wb")) == NULL) return 1;
    fwrite(&card, sizeof card, 1, f);
    fclose(f);
    return 0;
}

static unsigned int serial_no(void)
{
    unsigned int h = 2166136261u;
    const char *p;
    for (p = card_name; *p; p++) h = (h ^ (unsigned char)*p) * 16777619u;
    return h;
}

static int hexval(int c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

/* len ASCII hex digits -> len/2 bytes */
short a_hex(const char *asc, unsigned char *hex, int len)
{
    int i, hi, lo;
    for (i = 0; i + 1 < len; i += 2) {
        hi = hexval(asc[i]); lo = hexval(asc[i + 1]);
        if (hi < 0 || lo < 0) return 1;
        hex[i / 2] = (unsigned char)(hi * 16 + lo);
    }
    return 0;
}

/* len bytes -> 2*len ASCII hex digits */
short hex_a(const unsigned char *hex, char *asc, int len)
{
    static const char digits[] = "0123456789ABCDEF";
    int i;
    for (i = 0; i < len; i++) {
        asc[i * 2] = digits[hex[i] >> 4];
        asc[i * 2 + 1] = digits[hex[i] & 15];
    }
    return 0;
}

short asc_hex(const char *asc, unsigned char *hex, int len) { return a_hex(asc, hex, len); }

/* ---- Mifare M1 readers: mwrf32 / mwrf32MH / mwhrf_bj ---- */
short lib_ver(char *ver) { strcpy(ver, "STANDIN1.0"); return 0; }
int rf_init(short port, int baud) { auth_sector = -1; return port >= 0 && baud > 0 ? 3 : -1; }
int rf_usbopen(void) { auth_sector = -1; return 3; }
short rf_exit(int icdev) { auth_sector = -1; return 0; }
short rf_usbclose(int icdev) { return rf_exit(icdev); }
short rf_get_status(int icdev, char *state) { strcpy(state, "STANDIN-RF"); return 0; }
short rf_beep(int icdev, int msec) { return 0; }
short rf_reset(int icdev, int msec) { auth_sector = -1; return 0; }

short rf_request(int icdev, int mode, unsigned short *tagtype)
{
    auth_sector = -1;
    if (!load_card()) return 1;
    *tagtype = 0x0004;
    return 0;
}

short rf_anticoll(int icdev, int bcnt, unsigned int *snr)
{
    if (!card_name[0]) return 1;
    *snr = serial_no();
    return 0;
}

short rf_select(int icdev, unsigned int snr, unsigned char *size)
{
    if (!card_name[0] || snr != serial_no()) return 1;
    *size = 8;
    return 0;
}

short rf_card(int icdev, int mode, unsigned int *snr)
{
    unsigned short tag;
    unsigned char size;
    if (rf_request(icdev, mode, &tag) || rf_anticoll(icdev, 0, snr)) return 1;
    return rf_select(icdev, *snr, &size);
}

/* mode 0-2: key set; authentication mode 0-2 uses key A of that set, 4-6 key B */
short rf_load_key(int icdev, int mode, int secnr, const unsigned char *key)
{
    if (mode < 0 || mode > 2 || secnr < 0 || secnr > 15) return 1;
    memcpy(keys[mode][secnr], key, 6);
    return 0;
}

short rf_authentication(int icdev, int mode, int secnr)
{
    const unsigned char *t;
    if (!card_name[0] || secnr < 0 || secnr > 15 || (mode & 3) > 2) return 1;
    t = card.m1 + (secnr * 4 + 3) * 16;
    if (memcmp(keys[mode & 3][secnr], mode >= 4 ? t + 10 : t, 6) != 0) { auth_sector = -1; return 1; }
    auth_sector = secnr;
    return 0;
}

short rf_read(int icdev, int blocknr, unsigned char *data)
{
    if (!card_name[0] || blocknr < 0 || blocknr > 63 || blocknr / 4 != auth_sector) return 1;
    memcpy(data, card.m1 + blocknr * 16, 16);
    return 0;
}

short rf_write(int icdev, int blocknr, const unsigned char *data)
{
    if (!card_name[0] || blocknr <= 0 || blocknr > 63 || blocknr % 4 == 3 || blocknr / 4 != auth_sector) return 1;
    memcpy(card.m1 + blocknr * 16, data, 16);
    return save_card();
}

short rf_changeb3(int icdev, int sector, const unsigned char *keya, int b0, int b1, int b2, int b3, int bk, const unsigned char *keyb)
{
    unsigned char *t;
    if (!card_name[0] || sector != auth_sector) return 1;
    t = card.m1 + (sector * 4 + 3) * 16;
    memcpy(t, keya, 6);
    t[6] = (unsigned char)(b0 | b1 << 2 | b2 << 4 | b3 << 6);
    t[9] = (unsigned char)bk;
    memcpy(t + 10, keyb, 6);
    return save_card();
}

/* ---- SLE4442 reader: Mwic_32 ---- */
int ic_init(short port, int baud) { psc_ok = 0; return port >= 0 && baud > 0 ? 3 : -1; }
short ic_exit(int icdev) { psc_ok = 0; return 0; }
short srd_ver(int icdev, int len, char *ver) { strncpy(ver, "STANDIN-4442", len); return 0; }
short chk_4442(int icdev) { psc_ok = 0; return load_card() ? 0 : 1; }
short dv_beep(int icdev, short time) { return 0; }

short csc_4442(int icdev, short len, const unsigned char *psc)
{
    psc_ok = card_name[0] && len == 3 && memcmp(card.psc, psc, 3) == 0;
    return psc_ok ? 0 : 1;
}

short wsc_4442(int icdev, short len, const unsigned char *psc)
{
    if (!psc_ok || len != 3) return 1;
    memcpy(card.psc, psc, 3);
    return save_card();
}

short srd_4442(int icdev, short offset, short len, unsigned char *data)
{
    if (!card_name[0] || offset < 0 || len < 0 || offset + len > 256) return 1;
    memcpy(data, card.mem + offset, len);
    return 0;
}

short swr_4442(int icdev, short offset, short len, const unsigned char *data)
{
    if (!psc_ok || offset < 32 || len < 0 || offset + len > 256) return 1;
    memcpy(card.mem + offset, data, len);
    return save_card();
}

/* ---- YLE280 M1 reader ---- */
int YLE280_Open(int port) { auth_sector = -1; return port >= 0 ? 0 : -1; }
int YLE280_Close(void) { auth_sector = -1; return 0; }
int YLE280_PlayBuzzer(int time) { return 0; }
int YLE280_HaltCard(void) { auth_sector = -1; return 0; }

int YLE280_GetSerialNo(unsigned char *buf)
{
    unsigned int snr;
    if (!load_card()) return 1;
    snr = serial_no();
    memcpy(buf, &snr, 4);
    return 0;
}

int YLE280_SelectCard(unsigned char *buf) { if (!card_name[0]) return 1; buf[0] = 8; return 0; }

/* up to 12 hex digits (a 6-byte key), stopping at the first other character */
int UB_Str2Hex(const char *in, unsigned char *out)
{
    int n = 0;
    while (n < 12 && hexval(in[n]) >= 0 && hexval(in[n + 1]) >= 0) {
        out[n / 2] = (unsigned char)(hexval(in[n]) * 16 + hexval(in[n + 1]));
        n += 2;
    }
    return n ? 0 : 1;
}

/* outStr is as long as inLen: inLen/2 bytes become inLen hex digits */
int UB_Hex2Str(const unsigned char *in, int len, char *out)
{
    return hex_a(in, out, len / 2);
}

int YLE280_TransKey(int sector, const unsigned char *key)
{
    return rf_load_key(3, 0, sector, key);
}

int YLE280_Authentication(int sector, int block, int mode)
{
    if (block / 4 != sector) return 1;
    return rf_authentication(3, mode ? 4 : 0, sector);
}

int YLE280_ReadBlock(int block, unsigned char *buf, int mode) { return rf_read(3, block, buf); }

/* the data is text, taken up to its NUL or 16 bytes; the rest of the block is zeroed */
int YLE280_WriteBlock(int block, const unsigned char *data, int mode)
{
    unsigned char b[16];
    int n;
    memset(b, 0, 16);
    for (n = 0; n < 16 && data[n]; n++) b[n] = data[n];
    return rf_write(3, block, b);
}

/* ---- HCE300 magnetic stripe reader/writer ---- */
int HCE300_Open(int port)
{
    if (hce_open) return -11;
    if (port < 1 || port > 4) return -13;
    hce_open = 1;
    return 0;
}

int HCE300_Close(void) { hce_open = 0; return 0; }

int HCE300_Read(int track, char *data)
{
    if (!hce_open) return -10;
    if (track < 1 || track > 3) return -13;
    if (!load_card() || !card.track[track - 1][0]) return -17;
    strcpy(data, card.track[track - 1]);
    return 0;
}

/* ISO 7811 character sets: track 1 takes 0x20-0x5F, tracks 2 and 3 take 0x30-0x3F; the data ends at
 * the first other byte */
int HCE300_Write(int track, const unsigned char *data)
{
    int n = 0, lo, hi;
    if (!hce_open) return -10;
    if (track < 1 || track > 3) return -13;
    if (!load_card()) return -12;
    lo = track == 1 ? 0x20 : 0x30;
    hi = track == 1 ? 0x5f : 0x3f;
    while (n < (track == 2 ? 40 : 107) && data[n] >= lo && data[n] <= hi) n++;
    memcpy(card.track[track - 1], data, n);
    card.track[track - 1][n] = 0;
    return save_card() ? -1 : 0;
}
