/*
 * Stand-in for the Btrieve engine's BTRCALL (wbtrv32.dll), built as libwbtrv32.so and reached from the
 * Telvorix.Core.Data.BtrieveClient through a Mono dllmap. It does NOT read real .BTR files: it keeps its own
 * simple format (header + key specs as given at Create + fixed-length slots with a live byte), written through
 * on every change. Keys are byte strings (the client stores text), ordered by memcmp, ties by insertion order.
 * Lengths are read and written as 16 bits; one global lock serializes every call.
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

enum { OPEN = 0, CLOSE = 1, INSERT = 2, UPDATE = 3, DELETE = 4, GET_EQ = 5, GET_NEXT = 6, GET_PREV = 7,
       GET_GT = 8, GET_GE = 9, GET_LT = 10, GET_LE = 11, GET_FIRST = 12, GET_LAST = 13, CREATE = 14, STAT = 15,
       BEGIN_TX = 19, END_TX = 20, ABORT_TX = 21, STEP_NEXT = 24, STOP = 25, RESET = 28, SET_OWNER = 29,
       CLEAR_OWNER = 30, STEP_FIRST = 33, STEP_LAST = 34, STEP_PREV = 35, GET_NEXT_EXT = 36, GET_PREV_EXT = 37 };
enum { S_OK = 0, S_BADOP = 1, S_IO = 2, S_NOTOPEN = 3, S_NOTFOUND = 4, S_DUP = 5, S_BADKEY = 6, S_DIFFKEY = 7,
       S_NOPOS = 8, S_EOF = 9, S_BADNAME = 11, S_NOFILE = 12, S_OVERRUN = 22, S_NKEYS = 26, S_RECLEN = 28,
       S_TXACTIVE = 37, S_NOTX = 39, S_BADOWNER = 51, S_EXISTS = 59, S_REJECT = 60, S_BADDESC = 62 };

#define MAGIC "TVXBTRV1"
#define MAXSEG 119
#define OWNERLEN 64
#define HEADER (8 + 8 + OWNERLEN + MAXSEG * 16)

typedef struct { unsigned short pos, len, flags; } Seg;
typedef struct File {
    char path[1024]; dev_t dev; ino_t ino; FILE *fp; int refs;
    unsigned short reclen, pagesize, nseg, nkeys; unsigned char specs[MAXSEG * 16]; char owner[OWNERLEN];
    Seg seg[MAXSEG]; int keyfirst[MAXSEG + 1];
    unsigned char *slots; int nslots, cap;
    struct File *next;
} File;
typedef struct { File *f; int cur; } Cursor;
typedef struct { File *f; int slot; unsigned char *old; } Undo;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static File *files;
static Cursor *cursors; static int ncursors;
static Undo *undo; static int nundo, intx;

#define LIVE(f, i) ((f)->slots[(size_t)(i) * ((f)->reclen + 1)])
#define REC(f, i) (&(f)->slots[(size_t)(i) * ((f)->reclen + 1) + 1])

static void native_path(char *dst, const unsigned char *src, int max) {
    int i;
    for (i = 0; i < max - 1 && src[i]; i++) dst[i] = src[i] == '\\' ? '/' : (char)src[i];
    dst[i] = 0;
    while (i > 0 && dst[i - 1] == ' ') dst[--i] = 0;
}

static void set_keys(File *f) {           /* key k = k-th group of segments, 0x10 continues into the next */
    int k = 0, i;
    for (i = 0; i < f->nseg; i++) {
        unsigned char *s = f->specs + i * 16;
        f->seg[i].pos = s[0] | s[1] << 8; f->seg[i].len = s[2] | s[3] << 8; f->seg[i].flags = s[4] | s[5] << 8;
        if (i == 0 || !(f->seg[i - 1].flags & 0x10)) f->keyfirst[k++] = i;
    }
    f->nkeys = k; f->keyfirst[k] = f->nseg;
}

static int key_len(File *f, int k) {
    int n = 0, i;
    for (i = f->keyfirst[k]; i < f->keyfirst[k + 1]; i++) n += f->seg[i].len;
    return n;
}

static void key_of(File *f, int k, const unsigned char *rec, unsigned char *out) {
    int i;
    for (i = f->keyfirst[k]; i < f->keyfirst[k + 1]; i++) { memcpy(out, rec + f->seg[i].pos - 1, f->seg[i].len); out += f->seg[i].len; }
}

static int key_cmp(File *f, int k, const unsigned char *a, const unsigned char *b) {
    int i, c;
    for (i = f->keyfirst[k]; i < f->keyfirst[k + 1]; i++)
        if ((c = memcmp(a + f->seg[i].pos - 1, b + f->seg[i].pos - 1, f->seg[i].len))) return c;
    return 0;
}

static File *sort_file; static int sort_key;
static int by_key(const void *x, const void *y) {
    int a = *(const int *)x, b = *(const int *)y, c = key_cmp(sort_file, sort_key, REC(sort_file, a), REC(sort_file, b));
    return c ? c : a - b;
}

static int *ordered(File *f, int k, int *n) {  /* live slots in key order */
    int *o = malloc(sizeof(int) * (f->nslots + 1)), i;
    for (*n = 0, i = 0; i < f->nslots; i++) if (LIVE(f, i)) o[(*n)++] = i;
    sort_file = f; sort_key = k; qsort(o, *n, sizeof(int), by_key);
    return o;
}

static int write_header(File *f) {
    unsigned char h[HEADER] = {0};
    memcpy(h, MAGIC, 8);
    h[8] = f->reclen; h[9] = f->reclen >> 8; h[10] = f->pagesize; h[11] = f->pagesize >> 8; h[12] = f->nseg; h[13] = f->nseg >> 8;
    memcpy(h + 16, f->owner, OWNERLEN); memcpy(h + 16 + OWNERLEN, f->specs, (size_t)f->nseg * 16);
    return fseek(f->fp, 0, SEEK_SET) || fwrite(h, HEADER, 1, f->fp) != 1 || fflush(f->fp) ? S_IO : S_OK;
}

static int write_slot(File *f, int i) {
    long at = HEADER + (long)i * (f->reclen + 1);
    return fseek(f->fp, at, SEEK_SET) || fwrite(&LIVE(f, i), f->reclen + 1, 1, f->fp) != 1 || fflush(f->fp) ? S_IO : S_OK;
}

static void log_undo(File *f, int slot) {
    if (!intx) return;
    undo = realloc(undo, sizeof(Undo) * (nundo + 1));
    undo[nundo].f = f; undo[nundo].slot = slot; f->refs++;
    undo[nundo].old = malloc(f->reclen + 1u);
    memcpy(undo[nundo].old, &LIVE(f, slot), f->reclen + 1u);
    nundo++;
}

static void release(File *f) {
    File **p;
    if (--f->refs > 0) return;
    for (p = &files; *p != f; p = &(*p)->next) ;
    *p = f->next; fclose(f->fp); free(f->slots); free(f);
}

static void end_tx(int rollback) {
    while (nundo > 0) {
        Undo *u = &undo[--nundo];
        if (rollback) { memcpy(&LIVE(u->f, u->slot), u->old, u->f->reclen + 1u); write_slot(u->f, u->slot); }
        free(u->old); release(u->f);
    }
    intx = 0;
}

static int open_file(const char *path, const unsigned char *owner, int ownerlen, File **out) {
    struct stat st; File *f; unsigned char h[HEADER]; long size;
    if (stat(path, &st)) return S_NOFILE;
    for (f = files; f; f = f->next) if (f->dev == st.st_dev && f->ino == st.st_ino) break;
    if (!f) {
        FILE *fp = fopen(path, "r+b");
        if (!fp) return S_NOFILE;
        if (fread(h, HEADER, 1, fp) != 1 || memcmp(h, MAGIC, 8)) { fclose(fp); return 30; }
        f = calloc(1, sizeof(File));
        snprintf(f->path, sizeof f->path, "%s", path); f->dev = st.st_dev; f->ino = st.st_ino; f->fp = fp;
        f->reclen = h[8] | h[9] << 8; f->pagesize = h[10] | h[11] << 8; f->nseg = h[12] | h[13] << 8;
        memcpy(f->owner, h + 16, OWNERLEN); memcpy(f->specs, h + 16 + OWNERLEN, (size_t)f->nseg * 16);
        set_keys(f);
        fseek(fp, 0, SEEK_END); size = ftell(fp) - HEADER;
        f->nslots = f->cap = (int)(size / (f->reclen + 1));
        f->slots = malloc((size_t)(f->cap + 1) * (f->reclen + 1));
        fseek(fp, HEADER, SEEK_SET);
        if (f->nslots && fread(f->slots, (size_t)f->nslots * (f->reclen + 1), 1, fp) != 1) f->nslots = 0;
        f->next = files; files = f;
    }
    if (f->owner[0]) {
        int n = 0;
        while (n < ownerlen && n < OWNERLEN && owner[n]) n++;
        if (n != (int)strnlen(f->owner, OWNERLEN) || memcmp(owner, f->owner, n)) { if (!f->refs) { f->refs = 1; release(f); } return S_BADOWNER; }
    }
    f->refs++; *out = f;
    return S_OK;
}

static int create_file(const char *path, const unsigned char *spec, int len, int keynum) {
    struct stat st; File f; int n = (len - 16) / 16;
    if (keynum == -1 && !stat(path, &st)) return S_EXISTS;
    if (len < 16 || n > MAXSEG) return S_BADDESC;
    memset(&f, 0, sizeof f);
    f.reclen = spec[0] | spec[1] << 8; f.pagesize = spec[2] | spec[3] << 8; f.nseg = (unsigned short)n;
    if (!f.reclen) return S_RECLEN;
    memcpy(f.specs, spec + 16, (size_t)n * 16);
    set_keys(&f);
    if ((spec[4] | spec[5] << 8) != f.nkeys) return S_NKEYS;
    if (!(f.fp = fopen(path, "w+b"))) return S_BADNAME;
    n = write_header(&f); fclose(f.fp);
    return n;
}

/* puts record and key of slot i, as the Get operations return them */
static int give(File *f, Cursor *c, int i, int k, unsigned char *data, unsigned short *len, unsigned char *key, int keylen) {
    int n = *len, kl;
    c->cur = i;
    if (n < f->reclen) { memcpy(data, REC(f, i), n); return S_OVERRUN; }
    memcpy(data, REC(f, i), f->reclen); memset(data + f->reclen, 0, n - f->reclen); *len = f->reclen;
    if (k >= 0 && key && keylen > 0) {
        unsigned char tmp[4096]; kl = key_len(f, k); key_of(f, k, REC(f, i), tmp);
        memcpy(key, tmp, kl < keylen ? kl : keylen);
    }
    return S_OK;
}

static int dup_check(File *f, const unsigned char *rec, int self) {
    int k, i;
    for (k = 0; k < f->nkeys; k++) {
        if (f->seg[f->keyfirst[k]].flags & 1) continue;
        for (i = 0; i < f->nslots; i++) if (i != self && LIVE(f, i) && !key_cmp(f, k, REC(f, i), rec)) return S_DUP;
    }
    return S_OK;
}

static int compare(int op, int c) {
    switch (op & 7) {
    case 1: return c == 0; case 2: return c > 0; case 3: return c < 0;
    case 4: return c != 0; case 5: return c >= 0; case 6: return c <= 0;
    }
    return 0;
}

static int extended(File *f, Cursor *c, int k, unsigned char *data, unsigned short *len, unsigned char *key, int keylen, int back) {
    unsigned char *d, *out; int desclen, nterms, t, p, nrecs, nfields, *o, n, at, count = 0, rejects = 0, maxrej, size, st = S_EOF, last = -1;
    int cap = *len;
    if (cap < 8 || (desclen = data[0] | data[1] << 8) > cap || desclen < 8) return S_BADDESC;
    if (memcmp(data + 2, "UC", 2) && memcmp(data + 2, "EG", 2)) return S_BADDESC;
    if (c->cur < 0 || !LIVE(f, c->cur)) return S_NOPOS;
    d = malloc(desclen); memcpy(d, data, desclen);
    maxrej = d[4] | d[5] << 8; nterms = d[6] | d[7] << 8;
    for (p = 8, t = 0; t < nterms; t++) { if (p + 7 > desclen) { free(d); return S_BADDESC; } p += 7 + (d[p + 1] | d[p + 2] << 8); }
    if (p + 4 > desclen) { free(d); return S_BADDESC; }
    nrecs = d[p] | d[p + 1] << 8; nfields = d[p + 2] | d[p + 3] << 8;
    if (p + 4 + nfields * 4 > desclen) { free(d); return S_BADDESC; }
    for (size = 0, t = 0; t < nfields; t++) size += d[p + 4 + t * 4] | d[p + 5 + t * 4] << 8;
    o = ordered(f, k, &n);
    for (at = 0; at < n && o[at] != c->cur; at++) ;
    if (!memcmp(d + 2, "EG", 2)) at += back ? -1 : 1;
    out = data + 2; memset(data, 0, 2);
    for (; at >= 0 && at < n; at += back ? -1 : 1) {
        unsigned char *rec = REC(f, o[at]); int q = 8, ok = 1, conn = 0;
        last = o[at];
        for (t = 0; t < nterms; t++) {
            int flen = d[q + 1] | d[q + 2] << 8, off = d[q + 3] | d[q + 4] << 8, r;
            r = off + flen <= f->reclen && compare(d[q + 5], memcmp(rec + off, d + q + 7, flen));
            ok = t == 0 ? r : conn == 2 ? (ok || r) : (ok && r);
            conn = d[q + 6]; q += 7 + flen;
        }
        if (!ok) {
            if (maxrej != 0xFFFF && ++rejects >= (maxrej ? maxrej : 0xFFFF)) { st = S_REJECT; break; }
            continue;
        }
        if ((out - data) + 6 + size > cap) { st = S_OVERRUN; last = c->cur; break; }
        out[0] = size; out[1] = size >> 8; out[2] = o[at]; out[3] = o[at] >> 8; out[4] = o[at] >> 16; out[5] = o[at] >> 24; out += 6;
        for (t = 0; t < nfields; t++) {
            int flen = d[p + 4 + t * 4] | d[p + 5 + t * 4] << 8, off = d[p + 6 + t * 4] | d[p + 7 + t * 4] << 8;
            if (off + flen <= f->reclen) memcpy(out, rec + off, flen); else memset(out, 0, flen);
            out += flen;
        }
        count++; c->cur = o[at];
        if (count >= nrecs) { st = S_OK; break; }
    }
    if (last >= 0) c->cur = last;
    data[0] = count; data[1] = count >> 8; *len = (unsigned short)(out - data);
    if (key && keylen > 0 && c->cur >= 0) {
        unsigned char tmp[4096]; int kl = key_len(f, k); key_of(f, k, REC(f, c->cur), tmp);
        memcpy(key, tmp, kl < keylen ? kl : keylen);
    }
    free(o); free(d);
    return st;
}

static int get(File *f, Cursor *c, int op, int k, unsigned char *data, unsigned short *len, unsigned char *key, int keylen) {
    int *o, n, i, at = -1, kl = key_len(f, k), cl = keylen < kl ? keylen : kl, st;
    unsigned char tmp[4096];
    o = ordered(f, k, &n);
    if (op == GET_NEXT || op == GET_PREV) {
        for (i = 0; i < n && o[i] != c->cur; i++) ;
        if (c->cur < 0 || i == n) { free(o); return S_NOPOS; }
        at = op == GET_NEXT ? i + 1 : i - 1;
    } else if (op == GET_FIRST) at = 0;
    else if (op == GET_LAST) at = n - 1;
    else for (i = 0; i < n; i++) {
        int cmp; key_of(f, k, REC(f, o[i]), tmp); cmp = memcmp(tmp, key, op == GET_EQ ? cl : kl);
        if ((op == GET_EQ && !cmp) || (op == GET_GE && cmp >= 0) || (op == GET_GT && cmp > 0)) { at = i; break; }
        if ((op == GET_LE && cmp <= 0) || (op == GET_LT && cmp < 0)) at = i;
    }
    st = at < 0 || at >= n ? (op == GET_EQ ? S_NOTFOUND : S_EOF) : give(f, c, o[at], k, data, len, key, keylen);
    free(o);
    return st;
}

static int step(File *f, Cursor *c, int op, unsigned char *data, unsigned short *len) {
    int i, dir = op == STEP_NEXT || op == STEP_FIRST ? 1 : -1;
    if ((op == STEP_NEXT || op == STEP_PREV) && c->cur < 0) return S_NOPOS;
    i = op == STEP_FIRST ? 0 : op == STEP_LAST ? f->nslots - 1 : c->cur + dir;
    for (; i >= 0 && i < f->nslots; i += dir) if (LIVE(f, i)) return give(f, c, i, -1, data, len, NULL, 0);
    return S_EOF;
}

static int call(int op, unsigned char *pos, unsigned char *data, unsigned short *len, unsigned char *key, int keylen, int keynum) {
    char path[1024]; File *f; Cursor *c; int h, st, i;
    if (op >= 1000) op -= 1000;
    if (op >= 100 && op < 500) op %= 100;      /* lock biases */
    switch (op) {
    case CREATE: native_path(path, key, keylen > 0 ? keylen + 1 : 1024); return create_file(path, data, *len, keynum);
    case OPEN:
        native_path(path, key, keylen > 0 ? keylen + 1 : 1024);
        if ((st = open_file(path, data, *len, &f))) return st;
        for (h = 0; h < ncursors && cursors[h].f; h++) ;
        if (h == ncursors) cursors = realloc(cursors, sizeof(Cursor) * ++ncursors);
        cursors[h].f = f; cursors[h].cur = -1;
        memset(pos, 0, 128); h++; memcpy(pos, &h, sizeof h); memcpy(pos + 4, "TVX1", 4);
        return S_OK;
    case BEGIN_TX: if (intx) return S_TXACTIVE; intx = 1; return S_OK;
    case END_TX: case ABORT_TX: if (!intx) return S_NOTX; end_tx(op == ABORT_TX); return S_OK;
    case RESET: case STOP:
        for (h = 0; h < ncursors; h++) if (cursors[h].f) { release(cursors[h].f); cursors[h].f = NULL; }
        return S_OK;
    }
    memcpy(&h, pos, sizeof h);
    if (memcmp(pos + 4, "TVX1", 4) || h < 1 || h > ncursors || !(c = &cursors[h - 1])->f) return S_NOTOPEN;
    f = c->f;
    if (op >= GET_EQ && op <= GET_LAST && (keynum < 0 || keynum >= f->nkeys)) return S_BADKEY;
    switch (op) {
    case CLOSE: release(f); c->f = NULL; memset(pos, 0, 128); return S_OK;
    case STAT:
        if (*len < 16 + f->nseg * 16) return S_OVERRUN;
        memset(data, 0, 16);
        data[0] = f->reclen; data[1] = f->reclen >> 8; data[2] = f->pagesize; data[3] = f->pagesize >> 8; data[4] = f->nkeys;
        for (st = 0, i = 0; i < f->nslots; i++) st += LIVE(f, i);
        memcpy(data + 6, &st, 4); memcpy(data + 16, f->specs, (size_t)f->nseg * 16);
        *len = 16 + f->nseg * 16;
        return S_OK;
    case SET_OWNER: case CLEAR_OWNER:
        memset(f->owner, 0, OWNERLEN);
        if (op == SET_OWNER) for (i = 0; i < *len && i < OWNERLEN - 1 && data[i]; i++) f->owner[i] = data[i];
        return write_header(f);
    case INSERT: case UPDATE: {
        unsigned char *rec = calloc(1, f->reclen);
        memcpy(rec, data, *len < f->reclen ? *len : f->reclen);
        if (op == UPDATE && (c->cur < 0 || !LIVE(f, c->cur))) { free(rec); return S_NOPOS; }
        if ((st = dup_check(f, rec, op == UPDATE ? c->cur : -1))) { free(rec); return st; }
        if (op == INSERT) {
            if (f->nslots == f->cap) { f->cap = f->cap * 2 + 16; f->slots = realloc(f->slots, (size_t)f->cap * (f->reclen + 1)); }
            i = f->nslots++; LIVE(f, i) = 0; memset(REC(f, i), 0, f->reclen);
        } else i = c->cur;
        log_undo(f, i);
        LIVE(f, i) = 1; memcpy(REC(f, i), rec, f->reclen); free(rec); c->cur = i;
        if (op == INSERT && key && keylen > 0 && keynum >= 0 && keynum < f->nkeys) {
            unsigned char tmp[4096]; int kl = key_len(f, keynum); key_of(f, keynum, REC(f, i), tmp);
            memcpy(key, tmp, kl < keylen ? kl : keylen);
        }
        return write_slot(f, i);
    }
    case DELETE:
        if (c->cur < 0 || !LIVE(f, c->cur)) return S_NOPOS;
        log_undo(f, c->cur); LIVE(f, c->cur) = 0; st = write_slot(f, c->cur); c->cur = -1;
        return st;
    case GET_EQ: case GET_NEXT: case GET_PREV: case GET_GT: case GET_GE: case GET_LT: case GET_LE: case GET_FIRST: case GET_LAST:
        return get(f, c, op, keynum, data, len, key, keylen);
    case STEP_FIRST: case STEP_NEXT: case STEP_LAST: case STEP_PREV: return step(f, c, op, data, len);
    case GET_NEXT_EXT: case GET_PREV_EXT:
        if (keynum < 0 || keynum >= f->nkeys) return S_BADKEY;
        return extended(f, c, keynum, data, len, key, keylen, op == GET_PREV_EXT);
    }
    return S_BADOP;
}

short BTRCALL(short op, unsigned char *pos, unsigned char *data, unsigned short *len, unsigned char *key, short keylen, short keynum) {
    unsigned short zero = 0; short st;
    pthread_mutex_lock(&lock);
    st = (short)call(op, pos, data, len ? len : &zero, key, keylen, keynum);
    pthread_mutex_unlock(&lock);
    return st;
}
