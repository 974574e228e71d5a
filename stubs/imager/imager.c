/*
 * Stand-in for the hand-held imager's native SDK library ("JalrivoImager.dll",
 * built here as libjalrivoimager.so for Mono on Linux). There is no imager and
 * no vendor code behind it: it answers from the files in the folder named by
 * the environment variable IMAGER_STUB_DIR (ports, scan, image.pgm, re-read at
 * each call) and appends one line per thing it does to the file "log" there.
 * See "The imager stand-in" in DESIGN.md.
 *
 * Build: gcc -shared -fPIC -o libjalrivoimager.so stubs/imager/imager.c \
 *            stubs/common/monomsg.c -lpthread -ldl
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "../common/monomsg.h"

/* ---- numbers shared with the C# side (ImagerEnums.cs, ImagerEvents.cs) ---- */

enum {
    RESULT_SUCCESS = 0, RESULT_ERR_PARAMETER, RESULT_ERR_UNSUPPORTED,
    RESULT_ERR_UNSUPPORTED_ENGINE, RESULT_ERR_INTERNAL_ERROR, RESULT_ERR_NO_DECODE,
    RESULT_ERR_SCAN_IN_ACTION, RESULT_ERR_INTELLIGENT_SCAN_FAILED,
    RESULT_ERR_WIN32_FUNCTION_FAILED, RESULT_ERR_NOT_INITIALIZED, RESULT_ERR_UNKNOWN_ERROR,
    RESULT_ERR_FAILED_TO_CONNECT, RESULT_ERR_CANCEL, RESULT_ERR_BAD_FILE
};
enum { ET_BARCODE = 0, ET_IQ_BARCODE, ET_IMAGE, ET_IQ_IMAGE, ET_TEXT_MSG, ET_TRIGGER };
enum { CI_BEEPER = 0, CI_SERIAL_PORT, CI_SEQUENCE, CI_SYMBOLOGY };
enum { ACTION_SOUNDBEEP = 0, ACTION_AIMER, ACTION_ILLUMINATION };

#define LAST_COM_PORT 255
#define MAX_MESSAGE_LENGTH 4096
#define MAX_NUM_IMAGERS 8
#define IMG_MAX_W 1280
#define IMG_MAX_H 960
#define WM_HHP_EVENT_HWND_MSG 0x3CC6
#define WM_HHP_PROGRESS_HWND_MSG 0x3CC7
#define WM_HHP_IMAGER_FLASHING 0x3CC8

/* ---- the structs, laid out as the C# declarations marshal them ---- */

#pragma pack(push, 1)
typedef struct {
    int32_t structSize;
    uint8_t m_message[MAX_MESSAGE_LENGTH];
    int32_t m_length;
    uint8_t m_codeId, m_aimId, m_aimModifier;
} DecodeMessageStruct;

typedef struct {
    int32_t structSize;
    uint8_t m_message[MAX_MESSAGE_LENGTH];
    int32_t m_length;
} TextMessageStruct;

typedef struct {
    int32_t structSize;
    void *m_bufferPtr;
    int32_t m_bufferSize, m_format, m_jpegQFactor, m_bytesReturned;
    int32_t m_imgWidth, m_imgHeight, m_gain, m_exposureTime;
} ImageDataStruct;

typedef struct { int32_t structSize, m_previewImage; } ImageAcquisitionStruct;
typedef struct { int32_t structSize; } ImageTransferStruct;

typedef struct {
    int32_t structSize, m_aspectRatio, m_xOffset, m_yOffset, m_width, m_height;
    int32_t m_maxWidth, m_maxHeight, m_sendBinary;
} IQImageDataStruct;

typedef struct {
    int32_t structSize, m_baudRate, m_dataBits, m_parity, m_stopBits, m_autoBaud;
} SerialPortConfigStruct;

typedef struct {
    int32_t m_symID, m_nLength;
    uint8_t m_startChars[33];
} SequenceBarcodeStruct;

typedef struct {
    int32_t structSize, m_mask, m_seqMode, m_nNumBarcodes;
    SequenceBarcodeStruct m_seqBarcodes[12];
} SequenceModeStruct;

typedef struct {
    int32_t structSize, m_mask, m_shortBeep, m_menuCmdBeep, m_beepVolume;
    int32_t m_beepsOnDecode, m_goodReadFreq, m_beepsOnError, m_errorFreq;
} BeeperConfigStruct;

typedef struct {
    int32_t structSize, m_symId, m_mask, m_flags, m_minLength, m_maxLength;
} SymFlagsRangeStruct;

typedef struct { int32_t structSize, m_symId, m_mask, m_flags; } SymFlagsOnlyStruct;

typedef struct {
    int32_t structSize, m_symId, m_mask, m_ocrMode;
    uint8_t m_template[256], m_groupG[64], m_groupH[64], m_checkChar[64];
} SymCodeOCRStruct;

typedef struct {
    int32_t structSize, m_fullImgWidth, m_fullImgHeight, m_bitsPerPixel;
    int32_t m_decoderType, m_imagerType;
} ImagerCapsStruct;

typedef struct {
    int32_t structSize;
    uint8_t m_engId[4], m_serialNumber[16], m_customSerialNumber[16];
    int32_t m_aimerX, m_aimerY, m_laserPower;
    uint8_t m_firmwareChecksum[8], m_firmwareRev[32];
    int32_t m_ledColorMode, m_ledColor, m_pwmFreq, m_primaryLedCurrent, m_primaryLedMaxCurrent;
    int32_t m_secondaryLedCurrent, m_secondaryLedMaxCurrent, m_aimerCurrent, m_aimerMaxCurrent;
    int32_t m_pixelClockFreq;
    uint8_t m_registerChecksum[8];
} EngineInfoStruct;

typedef struct { int32_t structSize, m_mask, m_connectTimeout, m_configTimeout; } SdkTimeoutsStruct;

typedef struct {
    int32_t m_port, m_interface;
    uint8_t m_name[128];
} ImagerDeviceInfoStruct;

typedef struct {
    int32_t m_nNumImagers;
    ImagerDeviceInfoStruct m_devInfos[MAX_NUM_IMAGERS];
} ImagerEnuerationStruct;
#pragma pack(pop)

_Static_assert(sizeof(DecodeMessageStruct) == 4107, "DecodeMessageStruct");
_Static_assert(sizeof(TextMessageStruct) == 4104, "TextMessageStruct");
_Static_assert(sizeof(ImageDataStruct) == 36 + sizeof(void *), "ImageDataStruct");
_Static_assert(sizeof(IQImageDataStruct) == 36, "IQImageDataStruct");
_Static_assert(sizeof(SerialPortConfigStruct) == 24, "SerialPortConfigStruct");
_Static_assert(sizeof(SequenceModeStruct) == 508, "SequenceModeStruct");
_Static_assert(sizeof(BeeperConfigStruct) == 36, "BeeperConfigStruct");
_Static_assert(sizeof(SymFlagsRangeStruct) == 24, "SymFlagsRangeStruct");
_Static_assert(sizeof(SymFlagsOnlyStruct) == 16, "SymFlagsOnlyStruct");
_Static_assert(sizeof(SymCodeOCRStruct) == 464, "SymCodeOCRStruct");
_Static_assert(sizeof(ImagerCapsStruct) == 24, "ImagerCapsStruct");
_Static_assert(sizeof(EngineInfoStruct) == 140, "EngineInfoStruct");
_Static_assert(sizeof(SdkTimeoutsStruct) == 16, "SdkTimeoutsStruct");
_Static_assert(sizeof(ImagerEnuerationStruct) == 1092, "ImagerEnuerationStruct");

/* ---- state ---- */

typedef struct { int port; int iface; char name[128]; } PortEntry;   /* port 0-based */
typedef struct { uint8_t *pix; int w, h; } Image;
enum { JOB_BARCODE, JOB_IQ, JOB_IMAGE, JOB_RETRIEVE };
typedef struct { int kind; int timeout; IQImageDataStruct iq; } Job;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;    /* guards everything below */
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;      /* any change of busy / cancel / job */
static pthread_mutex_t log_mu = PTHREAD_MUTEX_INITIALIZER;

static int connected;
static PortEntry conn;
static void *conn_hwnd;
static int scan_cursor;               /* lines of "scan" used since connect */
static int busy, cancel_req;          /* one capture at a time, sync or NoWait */
static int worker_started, job_pending;
static Job job;
static Image last_image;              /* for hhpRetrieveLastImage */
static int timeout_connect = 5000, timeout_config = 3000;

/* results kept for hhpGetAsyncResult */
static struct { int has, result; DecodeMessageStruct msg; } kept_bc[2];   /* ET_BARCODE, ET_IQ_BARCODE */
static struct { int has, result; Image img; } kept_img[2];                /* ET_IMAGE, ET_IQ_IMAGE */
#define TEXT_QUEUE 16
static struct { uint8_t msg[MAX_MESSAGE_LENGTH]; int len; } textq[TEXT_QUEUE];
static int textq_head, textq_count;

/* configuration items: one stored copy (and its defaults) per item, symbology id and struct size */
typedef struct Slot {
    int item, sym, size;
    uint8_t cur[sizeof(SequenceModeStruct)], def[sizeof(SequenceModeStruct)];
    struct Slot *next;
} Slot;
static Slot *slots;

static const char *item_names[] = { "CI_BEEPER", "CI_SERIAL_PORT", "CI_SEQUENCE", "CI_SYMBOLOGY" };
static const char *iface_names[] = { "SERIAL_PORT", "USB_PORT", "HID_PORT", "HID_KB_PORT" };

/* ---- device files and log ---- */

static FILE *open_dev_file(const char *name, const char *mode)
{
    const char *dir = getenv("IMAGER_STUB_DIR");
    char path[4096];
    if (!dir || !*dir)
        return NULL;
    snprintf(path, sizeof path, "%s/%s", dir, name);
    return fopen(path, mode);
}

static void log_line(const char *fmt, ...)
{
    va_list ap;
    FILE *f;
    pthread_mutex_lock(&log_mu);
    f = open_dev_file("log", "a");
    if (f) {
        va_start(ap, fmt);
        vfprintf(f, fmt, ap);
        va_end(ap);
        fputc('\n', f);
        fclose(f);
    }
    pthread_mutex_unlock(&log_mu);
}

/* Append to a fixed line buffer. */
static void add(char *buf, size_t size, const char *fmt, ...)
{
    size_t used = strlen(buf);
    va_list ap;
    if (used + 1 >= size)
        return;
    va_start(ap, fmt);
    vsnprintf(buf + used, size - used, fmt, ap);
    va_end(ap);
}

/* Append a quoted byte string (up to its zero or n bytes), non-printables as \xHH. */
static void add_quoted(char *buf, size_t size, const uint8_t *s, size_t n)
{
    size_t i;
    add(buf, size, "\"");
    for (i = 0; i < n && s[i]; i++) {
        if (s[i] == '\\' || s[i] == '"')
            add(buf, size, "\\%c", s[i]);
        else if (s[i] >= 0x20 && s[i] < 0x7F)
            add(buf, size, "%c", s[i]);
        else
            add(buf, size, "\\x%02X", s[i]);
    }
    add(buf, size, "\"");
}

static void chomp(char *s)
{
    size_t n = strlen(s);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r'))
        s[--n] = 0;
}

/* "ports": <COM number> <interface name> <name...>; returns how many were read. */
static int read_ports(PortEntry *out, int max)
{
    FILE *f = open_dev_file("ports", "r");
    char *line = NULL, ifname[32], *name;
    size_t cap = 0;
    int n = 0, com, pos, i, iface;
    if (!f)
        return 0;
    while (n < max && getline(&line, &cap, f) >= 0) {
        chomp(line);
        pos = 0;
        if (sscanf(line, "%d %31s %n", &com, ifname, &pos) < 2 || pos == 0)
            continue;
        if (com < 1 || com > LAST_COM_PORT)
            continue;
        for (iface = -1, i = 0; i < 4; i++)
            if (strcmp(ifname, iface_names[i]) == 0)
                iface = i;
        if (iface < 0)
            continue;
        name = line + pos;
        for (i = (int)strlen(name); i > 0 && isspace((unsigned char)name[i - 1]); i--)
            name[i - 1] = 0;
        out[n].port = com - 1;
        out[n].iface = iface;
        snprintf(out[n].name, sizeof out[n].name, "%s", name);
        n++;
    }
    free(line);
    fclose(f);
    return n;
}

/* The next unused line of "scan" (malloc'd, without line end), or NULL at its end. mu held. */
static char *next_scan_line(void)
{
    FILE *f = open_dev_file("scan", "r");
    char *line = NULL;
    size_t cap = 0;
    int i = 0;
    if (!f)
        return NULL;
    while (getline(&line, &cap, f) >= 0) {
        if (i++ == scan_cursor) {
            fclose(f);
            scan_cursor++;
            chomp(line);
            return line;
        }
    }
    free(line);
    fclose(f);
    return NULL;
}

static int hexval(int c)
{
    return isdigit(c) ? c - '0' : tolower(c) - 'a' + 10;
}

/* Data with \r \n \t \xHH \\ escapes -> bytes; returns the length. */
static int unescape(const char *s, uint8_t *out, int max)
{
    int n = 0, c;
    while (*s && n < max) {
        c = (unsigned char)*s++;
        if (c == '\\') {
            if (*s == 'r') { c = '\r'; s++; }
            else if (*s == 'n') { c = '\n'; s++; }
            else if (*s == 't') { c = '\t'; s++; }
            else if (*s == '\\') { c = '\\'; s++; }
            else if (*s == 'x' && isxdigit((unsigned char)s[1]) && isxdigit((unsigned char)s[2])) {
                c = hexval((unsigned char)s[1]) * 16 + hexval((unsigned char)s[2]);
                s += 3;
            }
        }
        out[n++] = (uint8_t)c;
    }
    return n;
}

/* Binary 8-bit PGM "image.pgm", cropped to 1280x960. */
static int pgm_number(FILE *f, int *v, int last)
{
    int c, x = 0, digits = 0;
    for (;;) {
        c = fgetc(f);
        if (c == '#') {
            while (c != '\n' && c != EOF)
                c = fgetc(f);
            continue;
        }
        if (c == EOF)
            return 0;
        if (!isspace(c))
            break;
    }
    while (c != EOF && isdigit(c) && x < 1000000) {
        x = x * 10 + (c - '0');
        digits++;
        c = fgetc(f);
    }
    if (!digits || c == EOF || (!isspace(c) && !(c == '#' && !last)))
        return 0;
    if (c == '#')
        ungetc(c, f);
    *v = x;
    return 1;
}

static int load_pgm(Image *img)
{
    FILE *f = open_dev_file("image.pgm", "rb");
    int w, h, maxv, y, cw, ch;
    uint8_t *row;
    img->pix = NULL;
    if (!f)
        return RESULT_ERR_BAD_FILE;
    if (fgetc(f) != 'P' || fgetc(f) != '5' || !pgm_number(f, &w, 0) || !pgm_number(f, &h, 0)
        || !pgm_number(f, &maxv, 1) || w < 1 || h < 1 || maxv < 1 || maxv > 255) {
        fclose(f);
        return RESULT_ERR_BAD_FILE;
    }
    cw = w < IMG_MAX_W ? w : IMG_MAX_W;
    ch = h < IMG_MAX_H ? h : IMG_MAX_H;
    img->pix = malloc((size_t)cw * ch);
    row = malloc((size_t)w);
    for (y = 0; img->pix && row && y < ch; y++) {
        if (fread(row, 1, (size_t)w, f) != (size_t)w)
            break;
        memcpy(img->pix + (size_t)y * cw, row, (size_t)cw);
    }
    free(row);
    fclose(f);
    if (y < ch) {
        free(img->pix);
        img->pix = NULL;
        return RESULT_ERR_BAD_FILE;
    }
    img->w = cw;
    img->h = ch;
    return RESULT_SUCCESS;
}

/* ---- capture ---- */

static void post_event(void *hwnd, int evType)
{
    /* Without a Mono window (or Mono) this fails; that only means nobody is told. */
    if (hwnd)
        stub_post_message(hwnd, WM_HHP_EVENT_HWND_MSG, evType, 0);
}

/* Nothing to decode: wait the timeout out unless hhpCancelIO comes first. */
static int wait_nothing(int ms)
{
    struct timespec dl;
    int rc = 0, r;
    if (ms < 0)
        ms = 0;
    clock_gettime(CLOCK_REALTIME, &dl);
    dl.tv_sec += ms / 1000;
    dl.tv_nsec += (long)(ms % 1000) * 1000000L;
    if (dl.tv_nsec >= 1000000000L) {
        dl.tv_sec++;
        dl.tv_nsec -= 1000000000L;
    }
    pthread_mutex_lock(&mu);
    while (!cancel_req && rc != ETIMEDOUT)
        rc = pthread_cond_timedwait(&cv, &mu, &dl);
    r = cancel_req ? RESULT_ERR_CANCEL : RESULT_ERR_NO_DECODE;
    pthread_mutex_unlock(&mu);
    return r;
}

/* One barcode capture from "scan"; TEXT lines are posted on the way. */
static int cap_barcode(int timeout, DecodeMessageStruct *out)
{
    char *line;
    void *hwnd;
    size_t len;
    memset(out, 0, sizeof *out);
    for (;;) {
        pthread_mutex_lock(&mu);
        line = next_scan_line();
        hwnd = conn_hwnd;
        pthread_mutex_unlock(&mu);
        if (!line)
            return wait_nothing(timeout);
        if (strncmp(line, "TEXT", 4) == 0 && (line[4] == ' ' || line[4] == 0)) {
            pthread_mutex_lock(&mu);
            {
                int slot = (textq_head + textq_count) % TEXT_QUEUE;
                if (textq_count == TEXT_QUEUE)      /* full: drop the oldest */
                    textq_head = (textq_head + 1) % TEXT_QUEUE;
                else
                    textq_count++;
                textq[slot].len = unescape(line[4] ? line + 5 : "", textq[slot].msg, MAX_MESSAGE_LENGTH);
            }
            pthread_mutex_unlock(&mu);
            free(line);
            post_event(hwnd, ET_TEXT_MSG);
            continue;
        }
        len = strlen(line);
        /* <code id> <AIM id> <modifier> <data> */
        if (len < 5 || line[1] != ' ' || line[3] != ' ' || line[0] == ' ' || line[2] == ' '
            || line[4] == ' ' || (len > 5 && line[5] != ' ')) {
            free(line);
            return wait_nothing(timeout);
        }
        out->m_codeId = (uint8_t)line[0];
        out->m_aimId = (uint8_t)line[2];
        out->m_aimModifier = (uint8_t)line[4];
        out->m_length = unescape(len > 5 ? line + 6 : "", out->m_message, MAX_MESSAGE_LENGTH);
        free(line);
        return RESULT_SUCCESS;
    }
}

static int cap_image(Image *img)
{
    int r = load_pgm(img);
    if (r == RESULT_SUCCESS) {
        size_t n = (size_t)img->w * img->h;
        pthread_mutex_lock(&mu);
        free(last_image.pix);
        last_image.pix = malloc(n);
        if (last_image.pix) {
            memcpy(last_image.pix, img->pix, n);
            last_image.w = img->w;
            last_image.h = img->h;
        }
        pthread_mutex_unlock(&mu);
    }
    return r;
}

static int copy_last_image(Image *img)
{
    int r = RESULT_ERR_INTERNAL_ERROR;
    img->pix = NULL;
    pthread_mutex_lock(&mu);
    if (last_image.pix) {
        size_t n = (size_t)last_image.w * last_image.h;
        img->pix = malloc(n);
        if (img->pix) {
            memcpy(img->pix, last_image.pix, n);
            img->w = last_image.w;
            img->h = last_image.h;
            r = RESULT_SUCCESS;
        }
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* Decode the next line; on success cut the IQ window out of image.pgm. */
static int cap_iq(const IQImageDataStruct *iq, int timeout, DecodeMessageStruct *msg, int *bc_res, Image *win)
{
    Image full;
    int x0, y0, x1, y1, y;
    win->pix = NULL;
    *bc_res = cap_barcode(timeout, msg);
    if (*bc_res != RESULT_SUCCESS)
        return *bc_res;
    if (load_pgm(&full) != RESULT_SUCCESS)
        return RESULT_ERR_INTELLIGENT_SCAN_FAILED;
    x0 = iq->m_xOffset < 0 ? 0 : iq->m_xOffset;
    y0 = iq->m_yOffset < 0 ? 0 : iq->m_yOffset;
    x1 = (long)iq->m_xOffset + iq->m_width > full.w ? full.w : iq->m_xOffset + iq->m_width;
    y1 = (long)iq->m_yOffset + iq->m_height > full.h ? full.h : iq->m_yOffset + iq->m_height;
    if (x1 <= x0 || y1 <= y0) {
        free(full.pix);
        return RESULT_ERR_INTELLIGENT_SCAN_FAILED;
    }
    win->w = x1 - x0;
    win->h = y1 - y0;
    win->pix = malloc((size_t)win->w * win->h);
    for (y = 0; win->pix && y < win->h; y++)
        memcpy(win->pix + (size_t)y * win->w, full.pix + (size_t)(y0 + y) * full.w + x0, (size_t)win->w);
    free(full.pix);
    return win->pix ? RESULT_SUCCESS : RESULT_ERR_INTERNAL_ERROR;
}

static void put_decode(DecodeMessageStruct *dst, const DecodeMessageStruct *src)
{
    int32_t size = dst->structSize;
    memcpy(dst, src, sizeof *dst);
    dst->structSize = size;
}

static void put_image(ImageDataStruct *d, const Image *img)
{
    size_t n = (size_t)img->w * img->h;
    if (d->m_bufferSize < 0)
        n = 0;
    else if (n > (size_t)d->m_bufferSize)
        n = (size_t)d->m_bufferSize;
    if (n)
        memcpy(d->m_bufferPtr, img->pix, n);
    d->m_bytesReturned = (int32_t)n;
    d->m_imgWidth = img->w;
    d->m_imgHeight = img->h;
}

static int image_struct_ok(const ImageDataStruct *d)
{
    return d && d->structSize == (int32_t)sizeof *d && d->m_bufferPtr;
}

/* Not connected first, then bad arguments. */
static int precheck(int args_ok)
{
    int r;
    pthread_mutex_lock(&mu);
    r = !connected ? RESULT_ERR_NOT_INITIALIZED : !args_ok ? RESULT_ERR_PARAMETER : RESULT_SUCCESS;
    pthread_mutex_unlock(&mu);
    return r;
}

static int begin_capture(void)
{
    int r;
    pthread_mutex_lock(&mu);
    r = !connected ? RESULT_ERR_NOT_INITIALIZED : busy ? RESULT_ERR_SCAN_IN_ACTION : RESULT_SUCCESS;
    if (r == RESULT_SUCCESS) {
        busy = 1;
        cancel_req = 0;
    }
    pthread_mutex_unlock(&mu);
    return r;
}

static void end_capture(void)
{
    pthread_mutex_lock(&mu);
    busy = 0;
    cancel_req = 0;
    pthread_cond_broadcast(&cv);
    pthread_mutex_unlock(&mu);
}

/* mu held */
static void keep_image(int idx, int result, Image *img)
{
    free(kept_img[idx].img.pix);
    kept_img[idx].has = 1;
    kept_img[idx].result = result;
    kept_img[idx].img = *img;
    img->pix = NULL;
}

static void keep_decode(int idx, int result, const DecodeMessageStruct *msg)
{
    kept_bc[idx].has = 1;
    kept_bc[idx].result = result;
    kept_bc[idx].msg = *msg;
}

/* The one worker thread for the NoWait calls; it lives as long as the process. */
static void *worker(void *arg)
{
    static DecodeMessageStruct msg;
    Job j;
    Image img;
    void *hwnd;
    int r, bc, posts[2], nposts, i;
    long total;
    (void)arg;
    for (;;) {
        pthread_mutex_lock(&mu);
        while (!job_pending)
            pthread_cond_wait(&cv, &mu);
        j = job;
        job_pending = 0;
        pthread_mutex_unlock(&mu);

        nposts = 0;
        img.pix = NULL;
        switch (j.kind) {
        case JOB_BARCODE:
            r = cap_barcode(j.timeout, &msg);
            pthread_mutex_lock(&mu);
            keep_decode(0, r, &msg);
            pthread_mutex_unlock(&mu);
            posts[nposts++] = ET_BARCODE;
            break;
        case JOB_IQ:
            r = cap_iq(&j.iq, j.timeout, &msg, &bc, &img);
            pthread_mutex_lock(&mu);
            keep_decode(1, bc, &msg);
            posts[nposts++] = ET_IQ_BARCODE;
            if (bc == RESULT_SUCCESS) {
                keep_image(1, r, &img);
                posts[nposts++] = ET_IQ_IMAGE;
            }
            pthread_mutex_unlock(&mu);
            break;
        default:
            r = j.kind == JOB_IMAGE ? cap_image(&img) : copy_last_image(&img);
            pthread_mutex_lock(&mu);
            keep_image(0, r, &img);
            pthread_mutex_unlock(&mu);
            posts[nposts++] = ET_IMAGE;
            break;
        }
        free(img.pix);
        total = j.kind != JOB_BARCODE && r == RESULT_SUCCESS ? (long)img.w * img.h : 0;

        pthread_mutex_lock(&mu);
        hwnd = conn_hwnd;
        pthread_mutex_unlock(&mu);
        end_capture();
        /* the image's transfer in quarters, as for an upgrade, ahead of its result */
        for (i = 1; hwnd && total > 0 && i <= 4; i++)
            stub_post_message(hwnd, WM_HHP_PROGRESS_HWND_MSG, (intptr_t)(total * i / 4), (intptr_t)total);
        for (i = 0; i < nposts; i++)
            post_event(hwnd, posts[i]);
    }
    return NULL;
}

static int start_job(const Job *j)
{
    int r = begin_capture();
    pthread_t t;
    if (r != RESULT_SUCCESS)
        return r;
    pthread_mutex_lock(&mu);
    if (!worker_started) {
        if (pthread_create(&t, NULL, worker, NULL) != 0) {
            busy = 0;
            pthread_mutex_unlock(&mu);
            return RESULT_ERR_WIN32_FUNCTION_FAILED;
        }
        pthread_detach(t);
        worker_started = 1;
    }
    job = *j;
    job_pending = 1;
    pthread_cond_broadcast(&cv);
    pthread_mutex_unlock(&mu);
    return RESULT_SUCCESS;
}

/* ---- connection ---- */

int hhpConnect(int32_t *port, void *hwnd, SerialPortConfigStruct *cfg)
{
    PortEntry pe[64];
    int n, i, idx = -1;
    (void)cfg;    /* the serial settings are accepted as they are */
    if (!port)
        return RESULT_ERR_PARAMETER;
    n = read_ports(pe, 64);
    for (i = 0; i < n && idx < 0; i++)
        if (*port == LAST_COM_PORT || pe[i].port == *port)
            idx = i;
    if (idx < 0)
        return RESULT_ERR_FAILED_TO_CONNECT;
    pthread_mutex_lock(&mu);
    connected = 1;
    conn = pe[idx];
    conn_hwnd = hwnd;
    scan_cursor = 0;
    pthread_mutex_unlock(&mu);
    *port = pe[idx].port;
    log_line("connect COM%d", pe[idx].port + 1);
    return RESULT_SUCCESS;
}

int hhpDisconnect(void)
{
    int port;
    pthread_mutex_lock(&mu);
    if (!connected) {
        pthread_mutex_unlock(&mu);
        return RESULT_ERR_NOT_INITIALIZED;
    }
    /* end a running capture first */
    if (busy) {
        cancel_req = 1;
        pthread_cond_broadcast(&cv);
        while (busy)
            pthread_cond_wait(&cv, &mu);
    }
    connected = 0;
    conn_hwnd = NULL;
    port = conn.port;
    pthread_mutex_unlock(&mu);
    log_line("disconnect COM%d", port + 1);
    return RESULT_SUCCESS;
}

int jalrivoEnumerateImagers(ImagerEnuerationStruct *e)
{
    PortEntry pe[MAX_NUM_IMAGERS];
    int n, i;
    if (!e)
        return RESULT_ERR_PARAMETER;
    n = read_ports(pe, MAX_NUM_IMAGERS);
    memset(e, 0, sizeof *e);
    e->m_nNumImagers = n;
    for (i = 0; i < n; i++) {
        e->m_devInfos[i].m_port = pe[i].port;
        e->m_devInfos[i].m_interface = pe[i].iface;
        snprintf((char *)e->m_devInfos[i].m_name, sizeof e->m_devInfos[i].m_name, "%s", pe[i].name);
    }
    return RESULT_SUCCESS;
}

int jalrivoGetSdkTimeouts(SdkTimeoutsStruct *t)
{
    if (!t || t->structSize != (int32_t)sizeof *t)
        return RESULT_ERR_PARAMETER;
    pthread_mutex_lock(&mu);
    t->m_connectTimeout = timeout_connect;
    t->m_configTimeout = timeout_config;
    pthread_mutex_unlock(&mu);
    return RESULT_SUCCESS;
}

int jalrivoSetSdkTimeouts(SdkTimeoutsStruct *t)
{
    if (!t || t->structSize != (int32_t)sizeof *t)
        return RESULT_ERR_PARAMETER;
    pthread_mutex_lock(&mu);
    if (t->m_mask & 1)
        timeout_connect = t->m_connectTimeout;
    if (t->m_mask & 2)
        timeout_config = t->m_configTimeout;
    pthread_mutex_unlock(&mu);
    return RESULT_SUCCESS;
}

/* ---- capture entry points ---- */

int hhpCaptureBarcode(DecodeMessageStruct *msg, int32_t timeout, int32_t bWait)
{
    DecodeMessageStruct m;
    Job j;
    int r;
    if (!bWait) {
        memset(&j, 0, sizeof j);
        j.kind = JOB_BARCODE;
        j.timeout = timeout;
        return start_job(&j);
    }
    r = precheck(msg && msg->structSize == (int32_t)sizeof *msg);
    if (r == RESULT_SUCCESS)
        r = begin_capture();
    if (r != RESULT_SUCCESS)
        return r;
    r = cap_barcode(timeout, &m);
    end_capture();
    put_decode(msg, &m);
    return r;
}

int hhpCaptureIntelligentImage(IQImageDataStruct *iq, DecodeMessageStruct *msg, ImageDataStruct *img,
                               int32_t timeout, int32_t bWait)
{
    DecodeMessageStruct m;
    Image win;
    Job j;
    int r, bc;
    int iq_ok = iq && iq->structSize == (int32_t)sizeof *iq;
    if (!bWait) {
        r = precheck(iq_ok);
        if (r != RESULT_SUCCESS)
            return r;
        memset(&j, 0, sizeof j);
        j.kind = JOB_IQ;
        j.timeout = timeout;
        j.iq = *iq;
        return start_job(&j);
    }
    r = precheck(iq_ok && msg && msg->structSize == (int32_t)sizeof *msg && image_struct_ok(img));
    if (r == RESULT_SUCCESS)
        r = begin_capture();
    if (r != RESULT_SUCCESS)
        return r;
    r = cap_iq(iq, timeout, &m, &bc, &win);
    end_capture();
    put_decode(msg, &m);
    if (r == RESULT_SUCCESS)
        put_image(img, &win);
    free(win.pix);
    return r;
}

/* Image capture and retrieve share this. */
static int image_call(int kind, ImageDataStruct *img, int bWait)
{
    Image im;
    Job j;
    int r;
    if (!bWait) {
        memset(&j, 0, sizeof j);
        j.kind = kind;
        return start_job(&j);
    }
    r = precheck(image_struct_ok(img));
    if (r == RESULT_SUCCESS)
        r = begin_capture();
    if (r != RESULT_SUCCESS)
        return r;
    r = kind == JOB_IMAGE ? cap_image(&im) : copy_last_image(&im);
    end_capture();
    if (r == RESULT_SUCCESS)
        put_image(img, &im);
    free(im.pix);
    return r;
}

int hhpCaptureImage(ImageAcquisitionStruct *acq, ImageTransferStruct *trans, ImageDataStruct *img, int32_t bWait)
{
    (void)acq;
    (void)trans;
    return image_call(JOB_IMAGE, img, bWait);
}

int hhpRetrieveLastImage(ImageTransferStruct *trans, ImageDataStruct *img, int32_t bWait)
{
    (void)trans;
    return image_call(JOB_RETRIEVE, img, bWait);
}

int hhpCancelIO(void)
{
    int r = RESULT_SUCCESS;
    pthread_mutex_lock(&mu);
    if (!connected)
        r = RESULT_ERR_NOT_INITIALIZED;
    else if (busy) {
        cancel_req = 1;
        pthread_cond_broadcast(&cv);
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* out is a DecodeMessageStruct, ImageDataStruct, TextMessageStruct or int, by event type. */
int hhpGetAsyncResult(int32_t *evType, void *out)
{
    int r = RESULT_ERR_PARAMETER, idx;
    if (!evType || !out)
        return precheck(0);
    pthread_mutex_lock(&mu);
    if (!connected) {
        pthread_mutex_unlock(&mu);
        return RESULT_ERR_NOT_INITIALIZED;
    }
    switch (*evType) {
    case ET_BARCODE:
    case ET_IQ_BARCODE: {
        DecodeMessageStruct *d = out;
        idx = *evType == ET_BARCODE ? 0 : 1;
        if (d->structSize == (int32_t)sizeof *d && kept_bc[idx].has) {
            put_decode(d, &kept_bc[idx].msg);
            r = kept_bc[idx].result;
            kept_bc[idx].has = 0;
        }
        break;
    }
    case ET_IMAGE:
    case ET_IQ_IMAGE: {
        ImageDataStruct *d = out;
        idx = *evType == ET_IMAGE ? 0 : 1;
        if (image_struct_ok(d) && kept_img[idx].has) {
            r = kept_img[idx].result;
            if (r == RESULT_SUCCESS)
                put_image(d, &kept_img[idx].img);
            free(kept_img[idx].img.pix);
            kept_img[idx].img.pix = NULL;
            kept_img[idx].has = 0;
        }
        break;
    }
    case ET_TEXT_MSG: {
        TextMessageStruct *d = out;
        if (d->structSize == (int32_t)sizeof *d && textq_count > 0) {
            memset(d->m_message, 0, sizeof d->m_message);
            memcpy(d->m_message, textq[textq_head].msg, (size_t)textq[textq_head].len);
            d->m_length = textq[textq_head].len;
            textq_head = (textq_head + 1) % TEXT_QUEUE;
            textq_count--;
            r = RESULT_SUCCESS;
        }
        break;
    }
    case ET_TRIGGER:
        *(int32_t *)out = 0;    /* the stand-in has no trigger, so none is ever kept */
        break;
    }
    pthread_mutex_unlock(&mu);
    return r;
}

/* ---- commands ---- */

int hhpSendActionCommand(int32_t action, int32_t state)
{
    static const char *actions[] = { "ACTION_SOUNDBEEP", "ACTION_AIMER", "ACTION_ILLUMINATION" };
    int r = precheck(action >= ACTION_SOUNDBEEP && action <= ACTION_ILLUMINATION);
    if (r != RESULT_SUCCESS)
        return r;
    if (action == ACTION_SOUNDBEEP)
        log_line("beep %s", state == 0 ? "BEEPMODE_ACTION" : state == 1 ? "BEEPMODE_ERROR" : "mode?");
    else
        log_line("action %s %s", actions[action], state == 0 ? "DISABLE" : state == 1 ? "ENABLE" : "state?");
    return RESULT_SUCCESS;
}

int hhpSendCommand(const uint8_t *message, int32_t len, int32_t raw, uint8_t *reply, int32_t *replyLen)
{
    char *line;
    int i, n = 0, cap;
    int r = precheck(len >= 0 && (message || len == 0));
    if (r != RESULT_SUCCESS)
        return r;
    line = malloc((size_t)len * 3 + 64);
    if (!line)
        return RESULT_ERR_INTERNAL_ERROR;
    sprintf(line, "command len=%d raw=%d", len, raw ? 1 : 0);
    for (i = 0; i < len; i++)
        sprintf(line + strlen(line), " %02X", message[i]);
    log_line("%s", line);
    free(line);
    if (replyLen) {
        cap = reply ? *replyLen : 0;
        for (i = 0; i < len && n < cap; i++)
            reply[n++] = message[i];
        if (n < cap)
            reply[n++] = 0x06;    /* ACK */
        *replyLen = n;
    }
    return RESULT_SUCCESS;
}

static void send_msg(void *hwnd, unsigned msg, intptr_t w, intptr_t l)
{
    if (hwnd)
        stub_send_message(hwnd, msg, w, l);
}

static int upgrade(const char *file, int boot)
{
    char buf[65536];
    FILE *f;
    long total = 0;
    size_t got;
    int i, bad, r;
    void *hwnd;
    r = begin_capture();    /* not while a capture runs */
    if (r != RESULT_SUCCESS)
        return r;
    f = file ? fopen(file, "rb") : NULL;
    if (!f) {
        end_capture();
        return RESULT_ERR_BAD_FILE;
    }
    while ((got = fread(buf, 1, sizeof buf, f)) > 0)
        total += (long)got;
    bad = ferror(f) || total == 0;
    fclose(f);
    if (bad) {
        end_capture();
        return RESULT_ERR_BAD_FILE;
    }
    pthread_mutex_lock(&mu);
    hwnd = conn_hwnd;
    pthread_mutex_unlock(&mu);
    send_msg(hwnd, WM_HHP_IMAGER_FLASHING, boot ? 2 : 1, 1);
    for (i = 1; i <= 4; i++)
        send_msg(hwnd, WM_HHP_PROGRESS_HWND_MSG, (intptr_t)(total * i / 4), (intptr_t)total);
    send_msg(hwnd, WM_HHP_IMAGER_FLASHING, 0, 0);
    end_capture();
    log_line("%s flashed %s %ld bytes", boot ? "boot code" : "firmware", file, total);
    return RESULT_SUCCESS;
}

int hhpUpgradeFirmware(const char *file)
{
    return upgrade(file, 0);
}

int hhpUpgradeBootCode(const char *file)
{
    return upgrade(file, 1);
}

int hhpGetErrorMessage(int32_t result, char *buf, int32_t maxLen)
{
    static const char *text[] = {
        "success", "bad parameter", "not supported", "engine not supported",
        "internal error (no image taken yet)", "nothing decoded", "a capture is already running",
        "intelligent image failed", "system call failed", "not connected", "unknown error",
        "no imager on that port", "cancelled", "file missing or unreadable"
    };
    int known = result >= 0 && result < (int)(sizeof text / sizeof text[0]);
    if (!buf || maxLen <= 0)
        return RESULT_ERR_PARAMETER;
    snprintf(buf, (size_t)maxLen, "%s", known ? text[result] : "unknown result code");
    return known ? RESULT_SUCCESS : RESULT_ERR_PARAMETER;
}

/* ---- engine info and capabilities ---- */

int hhpReadEngineInfo(EngineInfoStruct *e)
{
    static const char *ids[] = { "SER", "USB", "HID", "HKB" };
    Image img;
    PortEntry p;
    int r = precheck(e && e->structSize == (int32_t)sizeof *e);
    if (r != RESULT_SUCCESS)
        return r;
    pthread_mutex_lock(&mu);
    p = conn;
    pthread_mutex_unlock(&mu);
    memset((uint8_t *)e + 4, 0, sizeof *e - 4);
    snprintf((char *)e->m_engId, sizeof e->m_engId, "%s", ids[p.iface]);
    snprintf((char *)e->m_serialNumber, sizeof e->m_serialNumber, "%.15s", p.name);
    snprintf((char *)e->m_customSerialNumber, sizeof e->m_customSerialNumber, "COM%d", p.port + 1);
    snprintf((char *)e->m_firmwareRev, sizeof e->m_firmwareRev, "stand-in");
    if (load_pgm(&img) == RESULT_SUCCESS) {    /* aimer at the image centre */
        e->m_aimerX = img.w / 2;
        e->m_aimerY = img.h / 2;
        free(img.pix);
    }
    return RESULT_SUCCESS;
}

int hhpReadImagerCapabilities(ImagerCapsStruct *c)
{
    Image img;
    int r = precheck(c && c->structSize == (int32_t)sizeof *c);
    if (r != RESULT_SUCCESS)
        return r;
    c->m_fullImgWidth = IMG_MAX_W;    /* without image.pgm: the largest frame */
    c->m_fullImgHeight = IMG_MAX_H;
    if (load_pgm(&img) == RESULT_SUCCESS) {
        c->m_fullImgWidth = img.w;
        c->m_fullImgHeight = img.h;
        free(img.pix);
    }
    c->m_bitsPerPixel = 8;
    c->m_decoderType = 1;    /* DT_1D_AND_2D_CODES */
    c->m_imagerType = 0;     /* HHP_UNKNOWN_IMAGER */
    return RESULT_SUCCESS;
}

/* ---- configuration items ---- */

/* The struct size the item allows (0: none); sets *sym for CI_SYMBOLOGY, else -1. */
static int config_size(int item, const void *cfg, int *sym)
{
    int32_t size = cfg ? *(const int32_t *)cfg : 0;
    *sym = -1;
    switch (item) {
    case CI_BEEPER: return size == sizeof(BeeperConfigStruct) ? size : 0;
    case CI_SERIAL_PORT: return size == sizeof(SerialPortConfigStruct) ? size : 0;
    case CI_SEQUENCE: return size == sizeof(SequenceModeStruct) ? size : 0;
    case CI_SYMBOLOGY:
        if (size != sizeof(SymFlagsRangeStruct) && size != sizeof(SymFlagsOnlyStruct)
            && size != sizeof(SymCodeOCRStruct))
            return 0;
        *sym = ((const int32_t *)cfg)[1];
        return size;
    }
    return 0;
}

/* mu held. The first copy seen of an item becomes its defaults. */
static Slot *find_slot(int item, int sym, int size, const void *first)
{
    Slot *s;
    for (s = slots; s; s = s->next)
        if (s->item == item && s->sym == sym && s->size == size)
            return s;
    s = calloc(1, sizeof *s);
    if (!s)
        return NULL;
    s->item = item;
    s->sym = sym;
    s->size = size;
    memcpy(s->cur, first, (size_t)size);
    memcpy(s->def, first, (size_t)size);
    s->next = slots;
    slots = s;
    return s;
}

int hhpReadConfigItem(int32_t setupType, int32_t item, void *cfg)
{
    int sym, size = config_size(item, cfg, &sym), r;
    int32_t mask;
    Slot *s;
    (void)setupType;    /* current and factory are not told apart */
    r = precheck(size > 0);
    if (r != RESULT_SUCCESS)
        return r;
    pthread_mutex_lock(&mu);
    s = find_slot(item, sym, size, cfg);
    if (s) {
        /* the caller's mask stays as it is (beeper, sequence: offset 4; symbology: 8) */
        int moff = item == CI_SYMBOLOGY ? 8 : item == CI_SERIAL_PORT ? -1 : 4;
        if (moff > 0)
            memcpy(&mask, (uint8_t *)cfg + moff, 4);
        memcpy((uint8_t *)cfg + 4, s->cur + 4, (size_t)size - 4);
        if (moff > 0)
            memcpy((uint8_t *)cfg + moff, &mask, 4);
    }
    pthread_mutex_unlock(&mu);
    return s ? RESULT_SUCCESS : RESULT_ERR_INTERNAL_ERROR;
}

/* Copy a field the mask sends and name it in the log line (without its "m_"). */
#define SEND(bit, field, fmt) \
    if (m & (bit)) { d->field = src->field; add(line, linesize, " %s" fmt, #field + 2, src->field); }
#define SEND_TEXT(bit, field) \
    if (m & (bit)) { memcpy(d->field, src->field, sizeof d->field); add(line, linesize, " %s=", #field + 2); \
                     add_quoted(line, linesize, src->field, sizeof src->field); }

static void write_fields(int item, int size, uint8_t *cur, const void *cfg, char *line, size_t linesize)
{
    int32_t m;
    int i, n;
    if (item == CI_SERIAL_PORT) {
        const SerialPortConfigStruct *src = cfg;
        memcpy(cur, cfg, sizeof *src);
        add(line, linesize, " baudRate=%d dataBits=%d parity=%d stopBits=%d autoBaud=%d", src->m_baudRate,
            src->m_dataBits, src->m_parity, src->m_stopBits, src->m_autoBaud);
    } else if (item == CI_BEEPER) {
        const BeeperConfigStruct *src = cfg;
        BeeperConfigStruct *d = (BeeperConfigStruct *)cur;
        m = src->m_mask;
        add(line, linesize, " mask=0x%X", (unsigned)m);
        SEND(0x01, m_shortBeep, "=%d")
        SEND(0x02, m_menuCmdBeep, "=%d")
        SEND(0x04, m_beepVolume, "=%d")
        SEND(0x08, m_beepsOnDecode, "=%d")
        SEND(0x10, m_goodReadFreq, "=%d")
        SEND(0x20, m_beepsOnError, "=%d")
        SEND(0x40, m_errorFreq, "=%d")
    } else if (item == CI_SEQUENCE) {
        const SequenceModeStruct *src = cfg;
        SequenceModeStruct *d = (SequenceModeStruct *)cur;
        m = src->m_mask;
        add(line, linesize, " mask=0x%X", (unsigned)m);
        SEND(0x02, m_seqMode, "=%d")
        if (m & 0x01) {
            d->m_nNumBarcodes = src->m_nNumBarcodes;
            memcpy(d->m_seqBarcodes, src->m_seqBarcodes, sizeof d->m_seqBarcodes);
            add(line, linesize, " numBarcodes=%d", src->m_nNumBarcodes);
            n = src->m_nNumBarcodes < 0 ? 0 : src->m_nNumBarcodes > 12 ? 12 : src->m_nNumBarcodes;
            for (i = 0; i < n; i++) {
                add(line, linesize, " bc%d=sym%d,len%d,start", i, src->m_seqBarcodes[i].m_symID,
                    src->m_seqBarcodes[i].m_nLength);
                add_quoted(line, linesize, src->m_seqBarcodes[i].m_startChars, 33);
            }
        }
    } else if (size == sizeof(SymFlagsRangeStruct)) {
        const SymFlagsRangeStruct *src = cfg;
        SymFlagsRangeStruct *d = (SymFlagsRangeStruct *)cur;
        m = src->m_mask;
        add(line, linesize, " sym=%d mask=0x%X", src->m_symId, (unsigned)m);
        SEND(0x01, m_flags, "=0x%X")
        SEND(0x02, m_minLength, "=%d")
        SEND(0x04, m_maxLength, "=%d")
    } else if (size == sizeof(SymFlagsOnlyStruct)) {
        const SymFlagsOnlyStruct *src = cfg;
        SymFlagsOnlyStruct *d = (SymFlagsOnlyStruct *)cur;
        m = src->m_mask;
        add(line, linesize, " sym=%d mask=0x%X", src->m_symId, (unsigned)m);
        SEND(0x01, m_flags, "=0x%X")
    } else {
        const SymCodeOCRStruct *src = cfg;
        SymCodeOCRStruct *d = (SymCodeOCRStruct *)cur;
        m = src->m_mask;
        add(line, linesize, " sym=%d mask=0x%X", src->m_symId, (unsigned)m);
        SEND(0x08, m_ocrMode, "=%d")
        SEND_TEXT(0x10, m_template)
        SEND_TEXT(0x20, m_groupG)
        SEND_TEXT(0x40, m_groupH)
        SEND_TEXT(0x80, m_checkChar)
    }
}

int hhpWriteConfigItem(int32_t item, void *cfg, int32_t bWriteToFlash)
{
    char line[4096];
    int sym, size = config_size(item, cfg, &sym), r;
    Slot *s;
    (void)bWriteToFlash;    /* flash or not: the same */
    r = precheck(size > 0);
    if (r != RESULT_SUCCESS)
        return r;
    snprintf(line, sizeof line, "config written %s", item_names[item]);
    pthread_mutex_lock(&mu);
    s = find_slot(item, sym, size, cfg);
    if (s)
        write_fields(item, size, s->cur, cfg, line, sizeof line);
    pthread_mutex_unlock(&mu);
    if (!s)
        return RESULT_ERR_INTERNAL_ERROR;
    log_line("%s", line);
    return RESULT_SUCCESS;
}

int hhpSetConfigItemToDefaults(int32_t item, int32_t bWriteToFlash)
{
    Slot *s;
    int r = precheck(item >= CI_BEEPER && item <= CI_SYMBOLOGY);
    (void)bWriteToFlash;
    if (r != RESULT_SUCCESS)
        return r;
    pthread_mutex_lock(&mu);
    for (s = slots; s; s = s->next)
        if (s->item == item)
            memcpy(s->cur, s->def, (size_t)s->size);
    pthread_mutex_unlock(&mu);
    log_line("defaults restored %s", item_names[item]);
    return RESULT_SUCCESS;
}
