/* Stand-in for DongleProvider.dll, the DLL of the USB CAN dongle (a device), built as
 * libDongleProvider.so. It simulates the dongle and a CAN bus from files in DONGLE_SIM_DIR
 * (default "stubs/dongle/bus"): "ports" (plugged dongles), "auth" (authorization code), "busy"
 * (the dongle refuses to start recording or sending),
 * canopen_<node>_<name>.txt and classic_<node>_<name>.txt (the settings text of each node). */
#include <dirent.h>
#include <pthread.h>
#include <stdint.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

#include "sim_common.h"

#define CAP_MSG 5000
#define CAP_ERRSTR 50000
#define CAP_CONNECT 1000
#define CAP_NODELIST 5000
#define CAP_PROTOCOL 10
#define CAP_FETCH 1000000
#define CAP_PDODATA 50000
#define CAP_STATUS 400
#define CAP_VERSION 100
#define MAX_RECORDS 1000
#define MAX_FILTERS 256

#define KIND_CANOPEN 0
#define KIND_CLASSIC 1

#define RC_ERROR 1
#define RC_NO_NODE 13
#define RC_ERROR_STREAM 18

typedef struct
{
    char *key;   /* NULL for a line that is not key=value */
    char *value; /* or the raw line */
} line_t;

typedef struct
{
    char *name; /* NULL for the lines before the first section */
    line_t *lines;
    int count, cap;
} section_t;

typedef struct
{
    int kind;
    int number;
    char name[128];
    char file[1024];
    int loaded;
    section_t *secs;
    int nsec, capsec;
    int nmt;
    int64_t opSince;
} node_t;

typedef struct
{
    int64_t t;
    uint32_t cob; /* record form: 0x80000000|id or 0xA0000000|id */
    uint8_t data[8];
    int dlc;
} frame_t;

typedef struct
{
    char *p;
    size_t n, cap;
} dstr;

typedef struct
{
    const char *index;
    const char *subIndex;
    const char *value;
} ComDataElement;

typedef struct
{
    const char *menuNo;
    const char *itemNo;
    const char *value;
    const char *itemID;
} RenvarelComDataElement;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static node_t *nodes;
static int nnodes, listed;
static int64_t t0;

static int recording, sending, filterMode;
static uint32_t filters[MAX_FILTERS];
static int nfilters;
static int64_t recStart, lastFetch;
static frame_t queue[MAX_RECORDS];
static int qhead, qcount;

static int64_t now_us(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return (int64_t)tv.tv_sec * 1000000 + tv.tv_usec;
}

__attribute__((constructor)) static void sim_init(void)
{
    t0 = now_us();
}

static void ds_putn(dstr *d, const char *s, size_t n)
{
    if (d->n + n + 1 > d->cap)
    {
        size_t c = d->cap ? d->cap : 256;
        while (c < d->n + n + 1)
            c *= 2;
        d->p = realloc(d->p, c);
        d->cap = c;
    }
    memcpy(d->p + d->n, s, n);
    d->n += n;
    d->p[d->n] = '\0';
}

static void ds_puts(dstr *d, const char *s)
{
    ds_putn(d, s, strlen(s));
}

static int parse_hex(const char *s, uint64_t *out)
{
    char *end;
    if (!s)
        return 0;
    while (isspace((unsigned char)*s))
        s++;
    if (s[0] == '0' && (s[1] == 'x' || s[1] == 'X'))
        s += 2;
    if (!isxdigit((unsigned char)*s))
        return 0;
    *out = strtoull(s, &end, 16);
    while (isspace((unsigned char)*end))
        end++;
    return *end == '\0';
}

static int parse_dec(const char *s, long *out)
{
    char *end;
    if (!s)
        return 0;
    *out = strtol(s, &end, 10);
    if (end == s)
        return 0;
    while (isspace((unsigned char)*end))
        end++;
    return *end == '\0';
}

/* ---- node files ---- */

static int node_cmp(const void *a, const void *b)
{
    const node_t *x = a, *y = b;
    if (x->number != y->number)
        return x->number - y->number;
    return strcmp(x->file, y->file);
}

/* Adds the node files not seen before and forgets those removed since; the text itself is
 * loaded on first use. */
static void list_nodes(void)
{
    DIR *dir = opendir(sim_dir());
    struct dirent *e;
    listed = 1;
    for (int k = nnodes - 1; k >= 0; k--)
        if (access(nodes[k].file, F_OK) != 0)
            memmove(&nodes[k], &nodes[k + 1], sizeof(node_t) * (--nnodes - k));
    if (!dir)
        return;
    while ((e = readdir(dir)))
    {
        const char *n = e->d_name, *rest, *us;
        size_t len = strlen(n);
        int kind, i, known = 0;
        node_t *nd;
        if (strncmp(n, "canopen_", 8) == 0)
            kind = KIND_CANOPEN, rest = n + 8;
        else if (strncmp(n, "classic_", 8) == 0)
            kind = KIND_CLASSIC, rest = n + 8;
        else
            continue;
        if (len < 4 || strcmp(n + len - 4, ".txt") != 0 || !isdigit((unsigned char)*rest))
            continue;
        us = strchr(rest, '_');
        if (!us)
            continue;
        for (i = 0; i < nnodes; i++)
            if (strcmp(strrchr(nodes[i].file, '/') + 1, n) == 0)
                known = 1;
        if (known)
            continue;
        nodes = realloc(nodes, sizeof(node_t) * (nnodes + 1));
        nd = &nodes[nnodes++];
        memset(nd, 0, sizeof *nd);
        nd->kind = kind;
        nd->number = atoi(rest);
        snprintf(nd->name, sizeof nd->name, "%.*s", (int)(n + len - 4 - (us + 1)), us + 1);
        for (char *c = nd->name; *c; c++)
            if (*c == ',' || *c == ';')
                *c = '-';
        snprintf(nd->file, sizeof nd->file, "%s/%s", sim_dir(), n);
        nd->nmt = 0x7F;
    }
    closedir(dir);
    if (nnodes > 0)
        qsort(nodes, nnodes, sizeof(node_t), node_cmp);
}

static section_t *add_section(node_t *nd, const char *name)
{
    section_t *s;
    if (nd->nsec == nd->capsec)
    {
        nd->capsec = nd->capsec ? nd->capsec * 2 : 64;
        nd->secs = realloc(nd->secs, sizeof(section_t) * nd->capsec);
    }
    s = &nd->secs[nd->nsec++];
    s->name = name ? strdup(name) : NULL;
    s->lines = NULL;
    s->count = s->cap = 0;
    return s;
}

static void add_line(section_t *s, const char *key, const char *value)
{
    if (s->count == s->cap)
    {
        s->cap = s->cap ? s->cap * 2 : 8;
        s->lines = realloc(s->lines, sizeof(line_t) * s->cap);
    }
    s->lines[s->count].key = key ? strdup(key) : NULL;
    s->lines[s->count].value = strdup(value);
    s->count++;
}

static int load_node(node_t *nd)
{
    FILE *f;
    char *line = NULL;
    size_t size = 0;
    ssize_t len;
    section_t *cur;
    if (nd->loaded)
        return 1;
    f = fopen(nd->file, "r");
    if (!f)
        return 0;
    cur = add_section(nd, NULL);
    while ((len = getline(&line, &size, f)) >= 0)
    {
        char *p, *eq, *close;
        while (len > 0 && (line[len - 1] == '\n' || line[len - 1] == '\r'))
            line[--len] = '\0';
        p = line;
        while (isspace((unsigned char)*p))
            p++;
        close = strrchr(p, ']');
        if (*p == '[' && close)
        {
            *close = '\0';
            cur = add_section(nd, trim(p + 1));
        }
        else if ((eq = strchr(p, '=')) != NULL)
        {
            *eq = '\0';
            add_line(cur, trim(p), trim(eq + 1));
        }
        else
            add_line(cur, NULL, line);
    }
    free(line);
    fclose(f);
    nd->loaded = 1;
    return 1;
}

static node_t *find_node(int kind, int number)
{
    int i;
    if (!listed)
        list_nodes();
    for (i = 0; i < nnodes; i++)
        if (nodes[i].kind == kind && nodes[i].number == number)
            return load_node(&nodes[i]) ? &nodes[i] : NULL;
    return NULL;
}

/* The port is plugged; otherwise the message says so. */
static int plugged(const char *portName, char *msg, size_t cap)
{
    if (port_plugged(portName))
        return 1;
    put_fmt(msg, cap, "Dongle not found on port %s", strip_port(portName));
    return 0;
}

/* The node of that kind and number behind a plugged port; otherwise NULL and ErrorMsg says why. */
static node_t *answering_node(const char *portName, int kind, int number, char *ErrorMsg)
{
    node_t *nd;
    if (!plugged(portName, ErrorMsg, CAP_MSG))
        return NULL;
    if (!(nd = find_node(kind, number)))
        put_fmt(ErrorMsg, CAP_MSG, "Node %d does not answer", number);
    return nd;
}

static section_t *find_section(node_t *nd, const char *name)
{
    int i;
    for (i = 0; i < nd->nsec; i++)
        if (nd->secs[i].name && strcasecmp(nd->secs[i].name, name) == 0)
            return &nd->secs[i];
    return NULL;
}

static section_t *find_object(node_t *nd, unsigned idx, unsigned sub)
{
    char name[32];
    section_t *s;
    if (sub == 0)
    {
        /* Subindex 0 is "IIII", or "IIIIsub0" for records such as the PDO mappings. */
        snprintf(name, sizeof name, "%04X", idx);
        if ((s = find_section(nd, name)))
            return s;
    }
    snprintf(name, sizeof name, "%04Xsub%X", idx, sub);
    return find_section(nd, name);
}

static const char *sec_get(section_t *s, const char *key)
{
    int i;
    for (i = 0; i < s->count; i++)
        if (s->lines[i].key && strcasecmp(s->lines[i].key, key) == 0)
            return s->lines[i].value;
    return NULL;
}

static void sec_set(section_t *s, const char *key, const char *value)
{
    int i;
    for (i = 0; i < s->count; i++)
        if (s->lines[i].key && strcasecmp(s->lines[i].key, key) == 0)
        {
            free(s->lines[i].value);
            s->lines[i].value = strdup(value);
            return;
        }
    add_line(s, key, value);
}

/* ---- object values ---- */

/* 0x2100: 16-bit counter, +1 every 100 ms; 0x2101: triangle -1000..1000 with an 8 s period. */
static int live_value(unsigned idx, unsigned sub, int64_t t, uint32_t *v)
{
    int64_t ms = (t - t0) / 1000;
    if (sub != 0)
        return 0;
    if (idx == 0x2100)
    {
        *v = (uint32_t)((ms / 100) & 0xFFFF);
        return 1;
    }
    if (idx == 0x2101)
    {
        int64_t ph = ms % 8000;
        int tri = ph < 4000 ? (int)(-1000 + ph / 2) : (int)(1000 - (ph - 4000) / 2);
        *v = (uint16_t)(int16_t)tri;
        return 1;
    }
    return 0;
}

/* Current value of an object the node has; 0 when it lacks it or the value is not a number. */
static int object_value(node_t *nd, unsigned idx, unsigned sub, int64_t t, uint32_t *v)
{
    section_t *s = find_object(nd, idx, sub);
    uint64_t x;
    if (!s)
        return 0;
    if (live_value(idx, sub, t, v))
        return 1;
    if (!parse_hex(sec_get(s, "ParameterValue"), &x))
        return 0;
    *v = (uint32_t)x;
    return 1;
}

static void set_object(section_t *s, uint32_t v)
{
    char buf[16];
    snprintf(buf, sizeof buf, "0x%X", v);
    sec_set(s, "ParameterValue", buf);
}

static int section_object(const section_t *s, unsigned *idx, unsigned *sub)
{
    unsigned i, x = 0;
    const char *n = s->name;
    if (!n || strlen(n) < 4)
        return 0;
    for (i = 0; i < 4; i++)
    {
        if (!isxdigit((unsigned char)n[i]))
            return 0;
        x = x * 16 + (isdigit((unsigned char)n[i]) ? n[i] - '0' : (toupper((unsigned char)n[i]) - 'A' + 10));
    }
    *idx = x;
    *sub = 0;
    if (n[4] == '\0')
        return 1;
    if (strncasecmp(n + 4, "sub", 3) != 0 || !isxdigit((unsigned char)n[7]))
        return 0;
    *sub = (unsigned)strtoul(n + 7, NULL, 16);
    return 1;
}

/* Text of a node with its current values. */
static char *node_text(node_t *nd)
{
    dstr d = {0};
    int i, j;
    uint32_t v;
    if (nd->kind == KIND_CANOPEN)
    {
        section_t *s;
        if ((s = find_object(nd, 0x2100, 0)) && live_value(0x2100, 0, now_us(), &v))
            set_object(s, v);
        if ((s = find_object(nd, 0x2101, 0)) && live_value(0x2101, 0, now_us(), &v))
            set_object(s, v);
    }
    ds_puts(&d, "");
    for (i = 0; i < nd->nsec; i++)
    {
        section_t *s = &nd->secs[i];
        if (s->name)
        {
            ds_puts(&d, "[");
            ds_puts(&d, s->name);
            ds_puts(&d, "]\n");
        }
        for (j = 0; j < s->count; j++)
        {
            if (s->lines[j].key)
            {
                ds_puts(&d, s->lines[j].key);
                ds_puts(&d, "=");
            }
            ds_puts(&d, s->lines[j].value);
            ds_puts(&d, "\n");
        }
    }
    return d.p;
}

static void record_error(dstr *d, const char *a, const char *b, int node)
{
    char rec[600];
    snprintf(rec, sizeof rec, "%.256s,%.256s,%d;", a ? a : "", b ? b : "", node);
    if (d->n + strlen(rec) <= CAP_ERRSTR)
        ds_puts(d, rec);
}

/* ---- frames ---- */

static void queue_frame(int64_t t, uint32_t cobIn, const uint8_t *data, int dlc)
{
    frame_t *f;
    uint32_t id = cobIn & 0x1FFFFFFF;
    if (qcount == MAX_RECORDS)
    {
        qhead = (qhead + 1) % MAX_RECORDS;
        qcount--;
    }
    f = &queue[(qhead + qcount++) % MAX_RECORDS];
    f->t = t;
    f->cob = ((cobIn & 0x20000000) ? 0xA0000000 : 0x80000000) | id;
    memset(f->data, 0, 8);
    memcpy(f->data, data, dlc);
    f->dlc = dlc;
}

static int frame_cmp(const void *a, const void *b)
{
    const frame_t *x = a, *y = b;
    return (x->t > y->t) - (x->t < y->t);
}

static int filter_match(uint32_t cob)
{
    int i;
    if (filterMode == 2)
        return 1;
    for (i = 0; i < nfilters; i++)
        if (filters[i] == (cob & 0x1FFFFFFF))
            return 1;
    return 0;
}

typedef struct
{
    frame_t *f;
    int n, cap;
} frames;

static void frames_add(frames *fs, const frame_t *f)
{
    if (!filter_match(f->cob))
        return;
    if (fs->n == fs->cap)
    {
        fs->cap = fs->cap ? fs->cap * 2 : 256;
        fs->f = realloc(fs->f, sizeof(frame_t) * fs->cap);
    }
    fs->f[fs->n++] = *f;
}

/* Builds the data of a PDO from its mapping (entries IIIISSLL, little endian). */
static int build_pdo(node_t *nd, unsigned mapIdx, int64_t t, uint8_t *data)
{
    uint64_t acc = 0, cnt, entry;
    unsigned bits = 0, k;
    section_t *s = find_object(nd, mapIdx, 0);
    if (!s || !parse_hex(sec_get(s, "ParameterValue"), &cnt))
        return 0;
    for (k = 1; k <= cnt && k <= 64; k++)
    {
        section_t *m = find_object(nd, mapIdx, k);
        unsigned len;
        uint32_t v = 0;
        if (!m || !parse_hex(sec_get(m, "ParameterValue"), &entry))
            break;
        len = entry & 0xFF;
        if (len == 0 || bits + len > 64)
            break;
        object_value(nd, (unsigned)(entry >> 16) & 0xFFFF, (unsigned)(entry >> 8) & 0xFF, t, &v);
        acc |= ((uint64_t)v & (len >= 32 ? 0xFFFFFFFFull : ((1ull << len) - 1))) << bits;
        bits += len;
    }
    for (k = 0; k < 8; k++)
        data[k] = (uint8_t)(acc >> (8 * k));
    return (bits + 7) / 8;
}

/* Adds the events of a periodic source due in (from, to]. */
static void periodic(frames *fs, int64_t from, int64_t to, int64_t epoch, int64_t period, frame_t *tmpl, node_t *nd, unsigned mapIdx)
{
    int64_t k, kEnd;
    if (to <= from)
        return;
    k = (from - epoch) / period + 1;
    kEnd = (to - epoch) / period;
    if (kEnd - k >= MAX_RECORDS)
        k = kEnd - MAX_RECORDS + 1;
    for (; k <= kEnd; k++)
    {
        tmpl->t = epoch + k * period;
        if (nd)
        {
            tmpl->dlc = build_pdo(nd, mapIdx, tmpl->t, tmpl->data);
            if (tmpl->dlc == 0)
                return;
        }
        frames_add(fs, tmpl);
    }
}

/* The frames that arrived in (lastFetch, now]: TPDOs of operational nodes, heartbeats and
 * the queued frames (sent by the app). */
static void collect(frames *fs, int64_t now)
{
    int64_t from = lastFetch;
    int i, j;
    if (now - from > 5000000)
        from = now - 5000000;
    for (i = 0; i < nnodes; i++)
    {
        node_t *nd = &nodes[i];
        frame_t f = {0};
        if (nd->kind != KIND_CANOPEN || !load_node(nd))
            continue;
        f.cob = 0x80000000 | (0x700 + nd->number);
        f.dlc = 1;
        f.data[0] = (uint8_t)nd->nmt;
        periodic(fs, from, now, recStart, 1000000, &f, NULL, 0);
        if (nd->nmt != 5)
            continue;
        for (j = 0; j < nd->nsec; j++)
        {
            unsigned idx, sub;
            uint64_t cob, timer = 0;
            section_t *s5;
            if (!section_object(&nd->secs[j], &idx, &sub) || sub != 1 || idx < 0x1800 || idx > 0x19FF)
                continue;
            if (!parse_hex(sec_get(&nd->secs[j], "ParameterValue"), &cob) || (cob & 0x80000000))
                continue;
            if ((s5 = find_object(nd, idx, 5)))
                parse_hex(sec_get(s5, "ParameterValue"), &timer);
            if (timer == 0)
                timer = 100;
            memset(&f, 0, sizeof f);
            f.cob = (cob & 0x20000000) ? (0xA0000000 | (cob & 0x1FFFFFFF)) : (0x80000000 | (cob & 0x7FF));
            periodic(fs, from > nd->opSince ? from : nd->opSince, now, recStart, (int64_t)timer * 1000, &f, nd, idx + 0x200);
        }
    }
    while (qcount > 0)
    {
        frames_add(fs, &queue[qhead]);
        qhead = (qhead + 1) % MAX_RECORDS;
        qcount--;
    }
}

static void set_nmt(int number, int cmd, int64_t t)
{
    int i;
    if (!listed)
        list_nodes();
    for (i = 0; i < nnodes; i++)
    {
        node_t *nd = &nodes[i];
        if (nd->kind != KIND_CANOPEN || (number != 0 && nd->number != number))
            continue;
        if (cmd == 0x01)
        {
            if (nd->nmt != 5)
                nd->opSince = t;
            nd->nmt = 5;
        }
        else if (cmd == 0x02)
            nd->nmt = 4;
        else if (cmd == 0x80 || cmd == 0x81 || cmd == 0x82)
            nd->nmt = 0x7F;
    }
}

/* Splits "a,b,c;d,e;" into records of comma fields; calls fn for each record. */
static void for_records(const char *text, void (*fn)(char **fields, int n, int64_t t))
{
    char *copy, *rec, *save1;
    int64_t t = now_us();
    if (!text)
        return;
    copy = strdup(text);
    for (rec = strtok_r(copy, ";", &save1); rec; rec = strtok_r(NULL, ";", &save1))
    {
        char *fields[16], *save2, *fl;
        int n = 0;
        for (fl = strtok_r(rec, ",", &save2); fl && n < 16; fl = strtok_r(NULL, ",", &save2))
            fields[n++] = trim(fl);
        if (n > 0)
            fn(fields, n, t);
    }
    free(copy);
}

static int frame_fields(char **fields, int n, uint32_t *cob, uint8_t *data, int *dlc)
{
    uint64_t x;
    long len;
    int i;
    if (n < 10 || !parse_hex(fields[0], &x))
        return 0;
    *cob = (uint32_t)x;
    for (i = 0; i < 8; i++)
    {
        uint64_t b = 0;
        parse_hex(fields[1 + i], &b);
        data[i] = (uint8_t)b;
    }
    if (!parse_dec(fields[9], &len))
        len = 8;
    *dlc = len < 0 ? 0 : (len > 8 ? 8 : (int)len);
    return 1;
}

static void nmt_record(char **fields, int n, int64_t t)
{
    uint32_t cob;
    uint8_t data[8];
    int dlc;
    if (!frame_fields(fields, n, &cob, data, &dlc))
        return;
    set_nmt(data[1], data[0], t);
    if (recording)
        queue_frame(t, cob, data, dlc);
}

/* Writes the objects mapped by a received RPDO into the node. */
static void rpdo_write(node_t *nd, unsigned mapIdx, const uint8_t *data, int dlc)
{
    uint64_t acc = 0, cnt, entry;
    unsigned bits = 0, k;
    section_t *s = find_object(nd, mapIdx, 0);
    for (k = 0; k < (unsigned)dlc; k++)
        acc |= (uint64_t)data[k] << (8 * k);
    if (!s || !parse_hex(sec_get(s, "ParameterValue"), &cnt))
        return;
    for (k = 1; k <= cnt && k <= 64; k++)
    {
        section_t *m = find_object(nd, mapIdx, k), *o;
        unsigned len;
        if (!m || !parse_hex(sec_get(m, "ParameterValue"), &entry))
            break;
        len = entry & 0xFF;
        if (len == 0 || bits + len > 64)
            break;
        o = find_object(nd, (unsigned)(entry >> 16) & 0xFFFF, (unsigned)(entry >> 8) & 0xFF);
        if (o)
            set_object(o, (uint32_t)((acc >> bits) & (len >= 32 ? 0xFFFFFFFFull : ((1ull << len) - 1))));
        bits += len;
    }
}

static void send_record(char **fields, int n, int64_t t)
{
    uint32_t cob;
    uint8_t data[8];
    int dlc, i, j;
    if (!frame_fields(fields, n, &cob, data, &dlc))
        return;
    if (!listed)
        list_nodes();
    for (i = 0; i < nnodes; i++)
    {
        node_t *nd = &nodes[i];
        if (nd->kind != KIND_CANOPEN || !load_node(nd))
            continue;
        for (j = 0; j < nd->nsec; j++)
        {
            unsigned idx, sub;
            uint64_t rc;
            if (!section_object(&nd->secs[j], &idx, &sub) || sub != 1 || idx < 0x1400 || idx > 0x15FF)
                continue;
            if (!parse_hex(sec_get(&nd->secs[j], "ParameterValue"), &rc) || (rc & 0x80000000))
                continue;
            if ((rc & 0x1FFFFFFF) == (cob & 0x1FFFFFFF))
                rpdo_write(nd, idx + 0x200, data, dlc);
        }
    }
    if (recording && sending)
        queue_frame(t, cob, data, dlc);
}

/* ---- exported functions ---- */

EXPORT int GetDLLversionAsString(char *DLLversion, char *DLLdate)
{
    pthread_mutex_lock(&lock);
    put_text(DLLversion, CAP_VERSION, "1.0.0-sim");
    put_text(DLLdate, CAP_VERSION, __DATE__);
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int IsConnected(const char *portName, char *calibratorVersion, char *calibratorAuthCode, char *errorMsg)
{
    int rc = 0;
    pthread_mutex_lock(&lock);
    put_text(calibratorVersion, CAP_CONNECT, "");
    put_text(calibratorAuthCode, CAP_CONNECT, "");
    put_text(errorMsg, CAP_CONNECT, "");
    if (!plugged(portName, errorMsg, CAP_CONNECT))
        rc = RC_ERROR;
    else
    {
        char path[1024], buf[64] = "", *p;
        FILE *f = fopen(sim_path(path, sizeof path, "auth"), "r");
        if (f)
        {
            if (!fgets(buf, sizeof buf, f))
                buf[0] = '\0';
            fclose(f);
        }
        p = trim(buf);
        if (*p == '\0' || strspn(p, "0123456789") != strlen(p))
            p = "0";
        put_text(calibratorVersion, CAP_CONNECT, "SIM-DONGLE 1.0");
        put_text(calibratorAuthCode, CAP_CONNECT, p);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int Disconnect(const char *portName, int closingInterface, int protocol)
{
    (void)portName;
    (void)closingInterface;
    (void)protocol;
    pthread_mutex_lock(&lock);
    recording = 0;
    sending = 0;
    qcount = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int ScanNode(const char *portName, char *nodeList, char *ErrorMsg, int protocol, char *classicProtocol)
{
    int rc = 0, i;
    int kind = protocol == 0 ? KIND_CANOPEN : KIND_CLASSIC;
    dstr d = {0};
    pthread_mutex_lock(&lock);
    put_text(nodeList, CAP_NODELIST, "");
    put_text(ErrorMsg, CAP_MSG, "");
    put_text(classicProtocol, CAP_PROTOCOL, "");
    if (!plugged(portName, ErrorMsg, CAP_MSG))
        rc = RC_ERROR;
    else
    {
        list_nodes();
        ds_puts(&d, "");
        for (i = 0; i < nnodes; i++)
        {
            char rec[200];
            if (nodes[i].kind != kind)
                continue;
            snprintf(rec, sizeof rec, "%d,%s;", nodes[i].number, nodes[i].name);
            if (d.n + strlen(rec) <= CAP_NODELIST)
                ds_puts(&d, rec);
        }
        if (d.n == 0)
        {
            put_text(ErrorMsg, CAP_MSG, kind == KIND_CANOPEN ? "No CANopen node answered" : "No classic node answered");
            rc = RC_NO_NODE;
        }
        else
        {
            put_text(nodeList, CAP_NODELIST, d.p);
            put_text(classicProtocol, CAP_PROTOCOL, kind == KIND_CANOPEN ? "NULL" : "1");
        }
        free(d.p);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

static int fetch(int kind, const char *portName, char *settings, char *ErrorMsg, int node)
{
    int rc = 0;
    node_t *nd;
    pthread_mutex_lock(&lock);
    put_text(settings, CAP_FETCH, "");
    put_text(ErrorMsg, CAP_MSG, "");
    if (!(nd = answering_node(portName, kind, node, ErrorMsg)))
        rc = RC_ERROR;
    else
    {
        char *text = node_text(nd);
        if (strlen(text) > CAP_FETCH)
        {
            put_fmt(ErrorMsg, CAP_MSG, "Settings of node %d are too large", node);
            rc = RC_ERROR;
        }
        else
            put_text(settings, CAP_FETCH, text);
        free(text);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int FetchSettings(const char *portName, char *settings, char *ErrorMsg, unsigned char NodeNumber, unsigned char fetchOptions)
{
    (void)fetchOptions;
    return fetch(KIND_CANOPEN, portName, settings, ErrorMsg, NodeNumber);
}

EXPORT int OldRENVARELFetchSettings(const char *portName, char *settings, char *ErrorMsg, unsigned char NodeNumber, int protocol)
{
    (void)protocol;
    return fetch(KIND_CLASSIC, portName, settings, ErrorMsg, NodeNumber);
}

/* Checks a value against ";RENVAREL Min/Max" (signed when Format has bit 0x40). */
static int in_range(section_t *s, uint32_t v)
{
    uint64_t fmt = 0, lo, hi;
    int hasLo = parse_hex(sec_get(s, ";RENVAREL Min"), &lo);
    int hasHi = parse_hex(sec_get(s, ";RENVAREL Max"), &hi);
    parse_hex(sec_get(s, ";RENVAREL Format"), &fmt);
    if (fmt & 0x40)
        return (!hasLo || (int32_t)v >= (int32_t)(uint32_t)lo) && (!hasHi || (int32_t)v <= (int32_t)(uint32_t)hi);
    return (!hasLo || v >= (uint32_t)lo) && (!hasHi || v <= (uint32_t)hi);
}

EXPORT int WriteSettings(const char *portName, unsigned char NodeNumber, char *ErrorMsg, char *ErrorString,
                         const ComDataElement *arr, int arraySize, const char *authLevel)
{
    int rc = 0, i;
    node_t *nd;
    dstr errs = {0};
    (void)authLevel;
    pthread_mutex_lock(&lock);
    put_text(ErrorMsg, CAP_MSG, "");
    put_text(ErrorString, CAP_ERRSTR, "");
    if (!(nd = answering_node(portName, KIND_CANOPEN, NodeNumber, ErrorMsg)))
        rc = RC_ERROR;
    else
    {
        ds_puts(&errs, "");
        for (i = 0; i < arraySize; i++)
        {
            uint64_t idx, sub, val;
            section_t *s = NULL;
            if (parse_hex(arr[i].index, &idx) && parse_hex(arr[i].subIndex, &sub) && parse_hex(arr[i].value, &val) &&
                idx <= 0xFFFF && sub <= 0xFF && val <= 0xFFFFFFFFull)
                s = find_object(nd, (unsigned)idx, (unsigned)sub);
            if (s && in_range(s, (uint32_t)val))
                set_object(s, (uint32_t)val);
            else
                record_error(&errs, arr[i].index, arr[i].subIndex, NodeNumber);
        }
        if (errs.n > 0)
        {
            put_text(ErrorString, CAP_ERRSTR, errs.p);
            put_text(ErrorMsg, CAP_MSG, "Some objects were not written");
            rc = RC_ERROR_STREAM;
        }
        free(errs.p);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int OldRENVARELWriteSettings(const char *portName, unsigned char NodeNumber, char *ErrorMsg, char *ErrorString,
                                    const RenvarelComDataElement *arr, int arraySize, const char *authLevel, int protocol)
{
    int rc = 0, i;
    node_t *nd;
    dstr errs = {0};
    (void)authLevel;
    (void)protocol;
    pthread_mutex_lock(&lock);
    put_text(ErrorMsg, CAP_MSG, "");
    put_text(ErrorString, CAP_ERRSTR, "");
    if (!(nd = answering_node(portName, KIND_CLASSIC, NodeNumber, ErrorMsg)))
        rc = RC_ERROR;
    else
    {
        ds_puts(&errs, "");
        for (i = 0; i < arraySize; i++)
        {
            long menu, item, val, lo, hi;
            section_t *s = NULL;
            const char *id;
            char name[64], buf[32];
            if (parse_dec(arr[i].menuNo, &menu) && parse_dec(arr[i].itemNo, &item) && parse_dec(arr[i].value, &val))
            {
                snprintf(name, sizeof name, "Menu%ldItem%ld", menu, item);
                s = find_section(nd, name);
            }
            if (s && (id = sec_get(s, "itemID")) && arr[i].itemID && strcmp(id, arr[i].itemID) == 0 &&
                parse_dec(sec_get(s, "minValue"), &lo) && parse_dec(sec_get(s, "maxValue"), &hi) && val >= lo && val <= hi)
            {
                snprintf(buf, sizeof buf, "%ld", val);
                sec_set(s, "value", buf);
            }
            else
                record_error(&errs, arr[i].itemID, "0", NodeNumber);
        }
        if (errs.n > 0)
        {
            put_text(ErrorString, CAP_ERRSTR, errs.p);
            put_text(ErrorMsg, CAP_MSG, "Some items were not written");
            rc = RC_ERROR_STREAM;
        }
        free(errs.p);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int OldRENVARELStopPulsing(const char *portName, const char **NodesToStop, char *ErrorMsg, char *ErrorString, int protocol, int arraySize)
{
    int rc = 0;
    (void)NodesToStop;
    (void)protocol;
    (void)arraySize;
    pthread_mutex_lock(&lock);
    put_text(ErrorMsg, CAP_MSG, "");
    put_text(ErrorString, CAP_ERRSTR, "");
    if (!plugged(portName, ErrorMsg, CAP_MSG))
        rc = RC_ERROR;
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int SDOReadData(const char *portName, unsigned char NodeNumber, char *settings, char *ErrorMsg, char *errString,
                       const ComDataElement *arr, int arraySize)
{
    int rc = 0, i;
    size_t cap = arraySize > 0 ? (size_t)arraySize * 40 : 0;
    node_t *nd;
    pthread_mutex_lock(&lock);
    put_text(settings, cap, "");
    put_text(ErrorMsg, CAP_MSG, "");
    put_text(errString, CAP_ERRSTR, "");
    if (!(nd = answering_node(portName, KIND_CANOPEN, NodeNumber, ErrorMsg)))
        rc = RC_ERROR;
    else
    {
        dstr d = {0};
        int64_t t = now_us();
        ds_puts(&d, "");
        for (i = 0; i < arraySize; i++)
        {
            uint64_t idx, sub = 0;
            uint32_t v;
            char line[64];
            if (!parse_hex(arr[i].index, &idx) || idx > 0xFFFF)
                continue;
            if (arr[i].subIndex && !parse_hex(arr[i].subIndex, &sub))
                sub = 0;
            if (idx == 0x4128)
                snprintf(line, sizeof line, "0x4128;0x%X\n", nd->nmt);
            else if (sub <= 0xFF && object_value(nd, (unsigned)idx, (unsigned)sub, t, &v))
                snprintf(line, sizeof line, "0x%04X;0x%X\n", (unsigned)idx, v);
            else
                continue;
            if (d.n + strlen(line) <= cap)
                ds_puts(&d, line);
        }
        put_text(settings, cap, d.p);
        free(d.p);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int SetFilters(const char *portName, const char **cobIds, int arraySize, int advData)
{
    int rc = 0, i;
    pthread_mutex_lock(&lock);
    if (!port_plugged(portName))
        rc = RC_ERROR;
    else
    {
        filterMode = advData;
        nfilters = 0;
        for (i = 0; i < arraySize && nfilters < MAX_FILTERS; i++)
        {
            uint64_t x;
            if (cobIds[i] && parse_hex(cobIds[i], &x))
                filters[nfilters++] = (uint32_t)x & 0x1FFFFFFF;
        }
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

/* A "busy" file in DONGLE_SIM_DIR makes the dongle refuse to start recording or sending. */
static int busy(void)
{
    char path[1024];
    return access(sim_path(path, sizeof path, "busy"), F_OK) == 0;
}

EXPORT int PDOStartRecording(const char *portName)
{
    int rc = 0;
    pthread_mutex_lock(&lock);
    if (!port_plugged(portName) || busy())
        rc = RC_ERROR;
    else
    {
        if (!listed)
            list_nodes();
        recording = 1;
        recStart = lastFetch = now_us();
        qcount = 0;
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int StopRecording(const char *portName, int advData)
{
    int rc = port_plugged(portName) ? 0 : RC_ERROR;
    (void)advData;
    pthread_mutex_lock(&lock);
    recording = 0;
    qcount = 0;
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int PDOFetchData(char *settings)
{
    pthread_mutex_lock(&lock);
    put_text(settings, CAP_PDODATA, "");
    if (recording)
    {
        frames fs = {0};
        int64_t now = now_us();
        int i, start;
        dstr d = {0};
        collect(&fs, now);
        lastFetch = now;
        if (fs.n > 0)
            qsort(fs.f, fs.n, sizeof(frame_t), frame_cmp);
        start = fs.n > MAX_RECORDS ? fs.n - MAX_RECORDS : 0;
        ds_puts(&d, "");
        for (i = start; i < fs.n; i++)
        {
            frame_t *f = &fs.f[i];
            time_t sec = (time_t)(f->t / 1000000);
            struct tm tm;
            char rec[64];
            localtime_r(&sec, &tm);
            snprintf(rec, sizeof rec, "%02d%02d%02d%06ld,%08X,%02X,%02X,%02X,%02X,%02X,%02X,%02X,%02X,%02X;",
                     tm.tm_hour, tm.tm_min, tm.tm_sec, (long)(f->t % 1000000), f->cob,
                     f->data[0], f->data[1], f->data[2], f->data[3], f->data[4], f->data[5], f->data[6], f->data[7], f->dlc);
            ds_puts(&d, rec);
        }
        put_text(settings, CAP_PDODATA, d.p);
        free(d.p);
        free(fs.f);
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int PDOFetchStatus(char *nodesStatus)
{
    char buf[CAP_STATUS + 1] = "";
    int i, j;
    pthread_mutex_lock(&lock);
    if (!listed)
        list_nodes();
    for (i = 0; i < 128; i++)
    {
        int op = 0;
        for (j = 0; j < nnodes; j++)
            if (nodes[j].kind == KIND_CANOPEN && nodes[j].number == i && nodes[j].nmt == 5)
                op = 1;
        strcat(buf, op ? "5" : "7F");
        if (i < 127)
            strcat(buf, ",");
    }
    put_text(nodesStatus, CAP_STATUS, buf);
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int PDOSendOperational(const char *settings)
{
    pthread_mutex_lock(&lock);
    for_records(settings, nmt_record);
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int PDOStartSending(const char *portName)
{
    int rc = 0;
    pthread_mutex_lock(&lock);
    if (!port_plugged(portName) || busy())
        rc = RC_ERROR;
    else
        sending = 1;
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int StopSending(const char *portName)
{
    (void)portName;
    pthread_mutex_lock(&lock);
    sending = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}

EXPORT int PDOUpdateSendData(const char *settings)
{
    pthread_mutex_lock(&lock);
    for_records(settings, send_record);
    pthread_mutex_unlock(&lock);
    return 0;
}
