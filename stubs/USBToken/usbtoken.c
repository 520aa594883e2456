/*
 * Stand-in for the desk reader's USBToken.dll (built as libUSBToken.so), which these machines lack.
 * Only the functions that the Card classes call. The simulated desk is the folder $CARDLOGON_STUBS
 * (default: cardlogon-stubs in the temp folder); the reader is present when it exists. Files there:
 * card (16 hex digits: a card lies on the reader), card.file (the card's user file), card.balance
 * (the purse, decimal text), reader.mem (reader memory), reader.serial (16 hex digits), token (USB
 * token data). Every call reads and writes them, so separate programs share one desk.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static const char *path(const char *name)
{
    static char buf[4096];
    const char *dir = getenv("CARDLOGON_STUBS");
    if (dir && *dir)
        snprintf(buf, sizeof buf, "%s/%s", dir, name);
    else
        snprintf(buf, sizeof buf, "%s/cardlogon-stubs/%s", getenv("TMPDIR") ? getenv("TMPDIR") : "/tmp", name);
    return buf;
}

static int reader_present(void)
{
    struct stat st;
    const char *p = path("");
    return stat(p, &st) == 0 && S_ISDIR(st.st_mode);
}

/* Reads 16 hex digits from a state file into 8 bytes. */
static int read_hex8(const char *name, unsigned char *out)
{
    char hex[17] = {0};
    FILE *f = reader_present() ? fopen(path(name), "r") : NULL;
    if (!f) return 0;
    size_t n = fread(hex, 1, 16, f);
    fclose(f);
    if (n != 16) return 0;
    for (int i = 0; i < 8; i++) {
        unsigned v;
        if (sscanf(hex + 2 * i, "%2x", &v) != 1) return 0;
        out[i] = (unsigned char)v;
    }
    return 1;
}

static int card_present(unsigned char *sn)
{
    unsigned char tmp[8];
    return read_hex8("card", sn ? sn : tmp);
}

/* Reads count bytes at addr; fails when the file does not hold them. */
static int read_at(const char *name, int addr, int count, unsigned char *out)
{
    FILE *f = fopen(path(name), "rb");
    if (!f) return 0;
    int ok = fseek(f, addr, SEEK_SET) == 0 && fread(out, 1, count, f) == (size_t)count;
    fclose(f);
    return ok;
}

static int write_at(const char *name, int addr, int count, const unsigned char *data)
{
    FILE *f = fopen(path(name), "r+b");
    if (!f) f = fopen(path(name), "w+b");
    if (!f) return 0;
    int ok = fseek(f, addr, SEEK_SET) == 0 && fwrite(data, 1, count, f) == (size_t)count;
    fclose(f);
    return ok;
}

int YW_USBHIDInitial(void) { return reader_present() ? 1 : -1; }
int YW_USBHIDFree(void) { return 1; }
int YW_AntennaStatus(int id, int on) { return reader_present() ? 1 : -1; }
int YW_SearchCardMode(int id, int mode) { return reader_present() ? 1 : -1; }
int YW_CardHalt(int id) { return reader_present() ? 1 : -1; }

int YW_GetReaderSerial(int id, unsigned char *serial)
{
    return read_hex8("reader.serial", serial) ? 1 : -1;
}

int YW_GetReaderNo(int id, unsigned char *no)
{
    if (!reader_present()) return -1;
    memcpy(no, "YW-DL\0\0\0", 8);
    return 1;
}

int YW_ReadReaderMemory(int id, int addr, int len, unsigned char *out)
{
    if (!reader_present()) return -1;
    memset(out, 0, len);
    FILE *f = fopen(path("reader.mem"), "rb");
    if (f) {
        if (fseek(f, addr, SEEK_SET) == 0) fread(out, 1, len, f);
        fclose(f);
    }
    return 1;
}

int YW_WriteReaderMemory(int id, int addr, int len, const unsigned char *data)
{
    return reader_present() && write_at("reader.mem", addr, len, data) ? 1 : -1;
}

int YW_EY5K_Request(int id, unsigned char *cardno)
{
    return card_present(cardno) ? 1 : -1;
}

int YW_EY5K_ReadUserFile(int id, unsigned char sam, int addr, int count, int *len, unsigned char *data)
{
    if (!card_present(NULL) || !read_at("card.file", addr, count, data)) return -1;
    *len = count;
    return 1;
}

int YW_EY5K_WriteUserFile(int id, unsigned char sam, int addr, int count, const unsigned char *data)
{
    return card_present(NULL) && write_at("card.file", addr, count, data) ? 1 : -1;
}

int YW_EY5K_Balance(int id, int *value)
{
    if (!card_present(NULL)) return -1;
    *value = 0;
    FILE *f = fopen(path("card.balance"), "r");
    if (f) {
        if (fscanf(f, "%d", value) != 1) *value = 0;
        fclose(f);
    }
    return 1;
}

int YW_RequestCard(int id, unsigned char mode, unsigned short *type)
{
    if (!card_present(NULL)) return -1;
    *type = 0x0004;
    return 1;
}

int YW_AntiCollideAndSelect(int id, unsigned char multi, unsigned char *sak, unsigned char *snlen, unsigned char *sn)
{
    unsigned char serial[8];
    if (!card_present(serial)) return -1;
    memcpy(sn, serial, 4);
    *snlen = 4;
    *sak = 0x08;
    return 1;
}

int YW_USBToken_Get(int *len, unsigned char *data)
{
    if (!reader_present()) return -1;
    FILE *f = fopen(path("token"), "rb");
    if (!f) return -1;
    *len = (int)fread(data, 1, 500, f);
    fclose(f);
    return *len > 0 ? 1 : -1;
}

int YW_USBToken_Set(int len, const unsigned char *data)
{
    if (!reader_present()) return -1;
    FILE *f = fopen(path("token"), "wb");
    if (!f) return -1;
    int ok = fwrite(data, 1, len, f) == (size_t)len;
    fclose(f);
    return ok ? 1 : -1;
}
