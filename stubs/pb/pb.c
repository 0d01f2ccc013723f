/* Stand-in for the device and its native protocol library "pb": exports the pb_* functions that
 * nornevel/Droid/BellaVelAndroid.cs and Android.cs import. Requests travel as packets through the
 * pb_btconn connection (the Bluetooth socket); the device's side reads them back when the
 * connection reports received data and answers through the client's callbacks, computed from the
 * data folder (BELLAVEL_DEVICE, default "device" beside this library) and the state it keeps in
 * memory: deleted items, the active item, system status, control values, presets. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { OP_HELLO = 1, OP_SET_STR, OP_SET_INT, OP_SET_BIN, OP_SET_NONE, OP_GET, OP_GETEX_STR, OP_GETEX_INT,
       OP_GETEX_BIN, OP_GETEX_NONE, OP_START, OP_STOP, OP_DELETE, OP_SYS, OP_FILE_INFO, OP_DOWNLOAD };
enum { V_CATEGORIES = 200, V_CATEGORY, V_ITEMS, V_ITEM, V_CURRENT_CATEGORY, V_ACTIVE_ITEM, V_SYSTEM_STATUS,
       V_CONTROL, V_MAPPED_CONTROL, V_MIDI_NOTE, V_PRESET, V_IP_ADDRESSES };
enum { SYS_RESTART = 1, SYS_SHUTDOWN, SYS_USB_IMPORT };
enum { ERR_UNKNOWN = -1, ERR_INVALID_ARG = -2, ERR_NOT_FOUND = -11, ERR_VERSION_INCOMPATIBLE = -14 };

typedef int (*send_fn)(const void *, int);
typedef int (*recv_fn)(void *, int);
typedef int (*close_fn)(void);
typedef int (*established_fn)(void);

typedef struct pb_btconn {
    send_fn send; recv_fn recv; close_fn close; established_fn established;
    struct pb_client *client;
    char *buf; int used, cap;
} pb_btconn;

typedef struct pb_client {
    void (*connected)(const char *, const char *, const char *, const char *);
    void (*disconnected)(void);
    void (*str_received)(int, int, const char *, int, int);
    void (*int_received)(int, int, int, int, int);
    void (*bin_received)(int, int, const void *, int, int, int);
    void (*none_received)(int, int, int, int);
    void (*generic)(int, int);
    void (*std_stream)(int, const void *, int);
    int (*str_requested)(char **, int, int, int);
    void (*str_changed)(int, const char *, int);
    void (*int_changed)(int, int, int);
    void (*bin_changed)(int, const void *, int, int);
    void (*none_changed)(int, int);
    void (*file_info)(int, int);
    void (*stream_data)(int, int, int, const void *, int);
    void (*item_deleted)(int, int);
    void (*new_control)(int, int, int);
    void (*control_changed)(int, int, int);
    void (*control_value)(int, int, int, const char *);
    void (*control_deleted)(int);
    pb_btconn *conn;
    int connected_state; /* 0 none, 1 connecting, 2 connected, 3 disconnected */
} pb_client;

/* ---- device state ---- */
static char device_dir[1024];
static int seq_counter;
static int deleted[256][2], deleted_count;
static int active_cat, active_item, current_category, system_status, mapping_param;
static char *controls;                 /* the active item's control tree (JSON text) */
static struct { char name[64]; char *tree; } presets[16];
static int preset_count;

static char *read_file(const char *rel, int *size) {
    char path[1400];
    snprintf(path, sizeof path, "%s/%s", device_dir, rel);
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *s = malloc(n + 1);
    if (fread(s, 1, n, f) != (size_t)n) n = 0;
    s[n] = 0;
    fclose(f);
    while (n > 0 && (s[n - 1] == '\n' || s[n - 1] == '\r')) s[--n] = 0;
    if (size) *size = (int)n;
    return s;
}

static int setting(const char *key, char *out, int len) {
    char *s = read_file("device.txt", NULL), *line;
    int found = 0;
    if (!s) return 0;
    for (line = strtok(s, "\n"); line; line = strtok(NULL, "\n"))
        if (!strncmp(line, key, strlen(key)) && line[strlen(key)] == '=') {
            snprintf(out, len, "%s", line + strlen(key) + 1);
            found = 1;
            break;
        }
    free(s);
    return found;
}

static int is_deleted(int cat, int item) {
    for (int i = 0; i < deleted_count; i++) if (deleted[i][0] == cat && deleted[i][1] == item) return 1;
    return 0;
}

static char *item_json(int cat, int item) {
    char rel[64];
    if (is_deleted(cat, item)) return NULL;
    snprintf(rel, sizeof rel, "items/%d/%d.json", cat, item);
    return read_file(rel, NULL);
}

/* The string value of "key" in a JSON object's text (plain strings only). */
static void json_str(const char *obj, const char *key, char *out, int len) {
    char pat[64];
    snprintf(pat, sizeof pat, "\"%s\":\"", key);
    const char *p = obj ? strstr(obj, pat) : NULL;
    int n = 0;
    if (p) for (p += strlen(pat); *p && *p != '"' && n < len - 1; p++) out[n++] = *p;
    out[n] = 0;
}

/* A growing text buffer. */
typedef struct { char *s; int n, cap; } text;
static void add(text *t, const char *s, int n) {
    if (n < 0) n = (int)strlen(s);
    if (t->n + n + 1 > t->cap) { t->cap = (t->n + n + 1) * 2; t->s = realloc(t->s, t->cap); }
    memcpy(t->s + t->n, s, n);
    t->n += n;
    t->s[t->n] = 0;
}

static char *items_of(int cat) {
    text t = {0};
    add(&t, "[", 1);
    for (int id = 1, first = 1; id < 1000; id++) {
        char *it = item_json(cat, id);
        if (!it) continue;
        if (!first) add(&t, ",", 1);
        add(&t, it, -1);
        first = 0;
        free(it);
    }
    add(&t, "]", 1);
    return t.s;
}

static char *categories(void) {
    char *s = read_file("categories.txt", NULL), *line, *save, buf[512];
    text t = {0};
    add(&t, "[", 1);
    for (line = s ? strtok_r(s, "\n", &save) : NULL; line; line = strtok_r(NULL, "\n", &save)) {
        int id = atoi(line), count = 0;
        char *uid = strchr(line, '|'), *name = uid ? strchr(uid + 1, '|') : NULL;
        if (!name) continue;
        *name++ = 0;
        char *items = items_of(id);
        for (char *p = items; (p = strstr(p, "\"unique_id\"")); p++) count++;
        free(items);
        snprintf(buf, sizeof buf, "%s{\"id\":%d,\"unique_id\":\"%s\",\"name\":\"%s\",\"count\":%d,"
                 "\"strings\":{\"no_items\":\"No patches\",\"singular_item\":\"1 patch\",\"plural_items\":\"{#} patches\"}}",
                 t.n > 1 ? "," : "", id, uid + 1, name, count);
        add(&t, buf, -1);
    }
    add(&t, "]", 1);
    free(s);
    return t.s;
}

/* ---- control tree: objects found by id in the JSON text ---- */
static const char *skip_string(const char *p) { for (p++; *p && *p != '"'; p++) if (*p == '\\' && p[1]) p++; return p; }

/* End (the closing brace) of the object or array starting at p. */
static const char *match(const char *p) {
    int depth = 0;
    for (; *p; p++) {
        if (*p == '"') p = skip_string(p);
        else if (*p == '{' || *p == '[') depth++;
        else if ((*p == '}' || *p == ']') && --depth == 0) return p;
    }
    return p;
}

/* The id of the object starting at p (its first "id" key at its own level). */
static int object_id(const char *p) {
    int depth = 0;
    for (; *p; p++) {
        if (*p == '"') {
            if (depth == 1 && !strncmp(p, "\"id\":", 5)) return atoi(p + 5);
            p = skip_string(p);
        } else if (*p == '{' || *p == '[') depth++;
        else if ((*p == '}' || *p == ']') && --depth == 0) break;
    }
    return -1;
}

/* The object with this id; parents[] gets the ids of the objects around it, outermost first. */
static const char *find_object(const char *tree, int id, int *parents, int *nparents) {
    const char *stack[32];
    int depth = 0;
    for (const char *p = tree; p && *p; p++) {
        if (*p == '"') p = skip_string(p);
        else if (*p == '{') {
            if (object_id(p) == id) {
                if (nparents) { *nparents = 0; for (int i = 0; i < depth; i++) parents[(*nparents)++] = object_id(stack[i]); }
                return p;
            }
            if (depth < 32) stack[depth] = p;
            depth++;
        } else if (*p == '}') depth--;
    }
    return NULL;
}

/* Sets "key" of the object with this id to the raw JSON value (NULL removes the key). */
static void set_key(int id, const char *key, const char *value) {
    const char *obj = controls ? find_object(controls, id, NULL, NULL) : NULL;
    if (!obj) return;
    char pat[64];
    snprintf(pat, sizeof pat, "\"%s\":", key);
    const char *end = match(obj), *at = NULL, *p;
    int depth = 0;
    for (p = obj; p < end; p++) {
        if (*p == '"') { if (depth == 1 && !strncmp(p, pat, strlen(pat))) { at = p; break; } p = skip_string(p); }
        else if (*p == '{' || *p == '[') depth++;
        else if (*p == '}' || *p == ']') depth--;
    }
    text t = {0};
    if (at) {
        const char *v = at + strlen(pat), *vend = v;
        if (*v == '{' || *v == '[') vend = match(v) + 1;
        else if (*v == '"') vend = skip_string(v) + 1;
        else while (*vend && *vend != ',' && *vend != '}') vend++;
        if (value) { add(&t, controls, (int)(v - controls)); add(&t, value, -1); add(&t, vend, -1); }
        else {
            if (*vend == ',') vend++; else if (at[-1] == ',') at--;
            add(&t, controls, (int)(at - controls)); add(&t, vend, -1);
        }
    } else if (value) {
        add(&t, controls, (int)(end - controls));
        add(&t, ",", 1); add(&t, pat, -1); add(&t, value, -1);
        add(&t, end, -1);
    } else return;
    free(controls);
    controls = t.s;
}

static void for_each_rack(pb_client *c, int created) {
    const char *p = controls ? strchr(controls, '[') : NULL;
    for (p = p ? p + 1 : NULL; p && *p; p++) {
        if (*p == '{') {
            int id = object_id(p);
            if (created) c->new_control(id, id, 0); else c->control_deleted(id);
            p = match(p);
        } else if (*p == ']') break;
    }
}

static void load_controls(int item) {
    char rel[64];
    free(controls);
    snprintf(rel, sizeof rel, "controls/%d.json", item);
    controls = item ? read_file(rel, NULL) : NULL;
    if (item && !controls) controls = strdup("[]");
    for (int i = 0; i < preset_count; i++) free(presets[i].tree);
    preset_count = 0;
    mapping_param = 0;
}

/* ---- answers ---- */
static void stream(pb_client *c, int seq, const char *data, int size) {
    c->generic(seq, 0);
    for (int off = 0; off < size; off += 4096)
        c->stream_data(seq, off, size, data + off, size - off < 4096 ? size - off : 4096);
    c->stream_data(seq, size, size, "", 0);
}

static void console_line(pb_client *c, int type, const char *line) {
    char buf[512];
    int n = snprintf(buf, sizeof buf, "%s\n", line);
    c->std_stream(type, buf, n);
}

static void set_status(pb_client *c, int status) {
    system_status = status;
    c->int_changed(V_SYSTEM_STATUS, status, 0);
}

static void getex(pb_client *c, int seq, int value_id, int has_arg, int arg) {
    char *out = NULL;
    if (value_id == V_CATEGORIES) out = categories();
    else if (value_id == V_ITEMS && has_arg) out = items_of(arg);
    else if (value_id == V_ITEM && has_arg) out = item_json(current_category, arg);
    else if (value_id == V_ACTIVE_ITEM) out = active_item ? item_json(active_cat, active_item) : strdup("");
    else if (value_id == V_CONTROL) {
        if (!has_arg) out = strdup(controls ? controls : "[]");
        else {
            const char *o = controls ? find_object(controls, arg, NULL, NULL) : NULL;
            if (o) out = strndup(o, match(o) - o + 1);
        }
    }
    if (!out) { c->generic(seq, ERR_NOT_FOUND); return; }
    stream(c, seq, out, (int)strlen(out));
    free(out);
}

static void set_value(pb_client *c, int seq, int value_id, int arg, int type, int ival, const char *sval) {
    int parents[32], np = 0;
    if (value_id == V_CURRENT_CATEGORY && type == OP_SET_INT) { current_category = ival; c->generic(seq, 0); }
    else if (value_id == V_CONTROL && type == OP_SET_STR) {
        if (!controls || !find_object(controls, arg, parents, &np)) { c->generic(seq, ERR_NOT_FOUND); return; }
        set_key(arg, "value", sval);
        c->generic(seq, 0);
        c->control_value(arg, np > 0 ? parents[0] : 0, np > 1 ? parents[1] : 0, sval);
    } else if (value_id == V_MAPPED_CONTROL && type == OP_SET_INT) {
        /* arg 0: learn a mapping for parameter ival (0 ends learning); arg 1: clear its mapping */
        if (arg == 1) {
            set_key(ival, "midi_cc", NULL);
            mapping_param = 0;
        } else mapping_param = ival;
        c->generic(seq, 0);
        c->int_changed(V_MAPPED_CONTROL, ival, arg);
        if (arg == 1 && controls && find_object(controls, ival, parents, &np)) c->control_changed(ival, np > 0 ? parents[0] : 0, np > 1 ? parents[1] : 0);
    } else if (value_id == V_MIDI_NOTE && type == OP_SET_INT) {
        /* arg is the note, ival its velocity; while learning, the note's number becomes the CC */
        c->generic(seq, 0);
        c->int_changed(V_MIDI_NOTE, ival, arg);
        if (mapping_param && ival && controls && find_object(controls, mapping_param, parents, &np)) {
            char cc[16];
            snprintf(cc, sizeof cc, "%d", arg);
            set_key(mapping_param, "midi_cc", cc);
            c->control_changed(mapping_param, np > 0 ? parents[0] : 0, np > 1 ? parents[1] : 0);
            mapping_param = 0;
            c->int_changed(V_MAPPED_CONTROL, 0, 0);
        }
    } else if (value_id == V_PRESET && type == OP_SET_STR && controls) {
        int i;
        for (i = 0; i < preset_count && strcmp(presets[i].name, sval); i++);
        if (arg == 1) { /* save */
            if (i == preset_count) { if (i == 16) { c->generic(seq, ERR_UNKNOWN); return; } preset_count++; }
            else free(presets[i].tree);
            snprintf(presets[i].name, sizeof presets[i].name, "%s", sval);
            presets[i].tree = strdup(controls);
            c->generic(seq, 0);
            return;
        }
        char rel[128], *tree = NULL;
        if (i < preset_count) tree = strdup(presets[i].tree);
        else { snprintf(rel, sizeof rel, "controls/%d.%s.json", active_item, sval); tree = strchr(sval, '/') ? NULL : read_file(rel, NULL); }
        if (!tree) { c->generic(seq, ERR_NOT_FOUND); return; }
        c->generic(seq, 0);
        for_each_rack(c, 0);
        free(controls);
        controls = tree;
        for_each_rack(c, 1);
    } else c->generic(seq, ERR_INVALID_ARG);
}

static void start_item(pb_client *c, int seq, int cat, int item) {
    char *json = item_json(cat, item), name[128], line[256];
    if (!json) { c->generic(seq, ERR_NOT_FOUND); return; }
    json_str(json, "name", name, sizeof name);
    if (strstr(json, "\"broken\":true")) {
        c->generic(seq, ERR_UNKNOWN);
        snprintf(line, sizeof line, "%s: could not open main.pd", name);
        console_line(c, 2, line);
        free(json);
        return;
    }
    active_cat = cat; active_item = item;
    load_controls(item);
    c->generic(seq, 0);
    json_str(json, "unique_id", line, sizeof line);
    c->str_changed(V_ACTIVE_ITEM, line, 0);
    snprintf(line, sizeof line, "Starting %s", name);
    console_line(c, 1, line);
    console_line(c, 1, "DSP on");
    free(json);
}

static void stop_item(pb_client *c, int seq) {
    int was = active_item;
    active_cat = active_item = 0;
    load_controls(0);
    if (seq) c->generic(seq, 0);
    if (was) { c->str_changed(V_ACTIVE_ITEM, "", 0); console_line(c, 1, "DSP off"); }
}

static void disconnect_client(pb_client *c) {
    if (c->connected_state != 2 && c->connected_state != 1) return;
    c->connected_state = 3;
    if (c->conn) c->conn->close();
}

static void system_action(pb_client *c, int seq, int action) {
    if (action == SYS_USB_IMPORT) {
        c->generic(seq, 0);
        set_status(c, 1);
        console_line(c, 3, "Looking for a USB drive...");
        console_line(c, 3, "Importing patches from /media/usb0");
        console_line(c, 3, "Import done: 0 new patches");
        set_status(c, 0);
    } else if (action == SYS_RESTART || action == SYS_SHUTDOWN) {
        c->generic(seq, 0);
        console_line(c, 3, action == SYS_RESTART ? "Restarting..." : "Shutting down...");
        stop_item(c, 0);
        disconnect_client(c);
    } else c->generic(seq, ERR_INVALID_ARG);
}

static void handle(pb_client *c, int seq, int op, int a, int b, const char *s, int slen) {
    char info[5][256];
    int size = 0;
    char *file;
    switch (op) {
    case OP_HELLO:
        setting("platform", info[0], 256); setting("version", info[1], 256);
        setting("hardware", info[2], 256); setting("serial", info[3], 256);
        if (!setting("compatible", info[4], 256) || atoi(info[4]) != 1) { c->connected_state = 0; c->generic(seq, ERR_VERSION_INCOMPATIBLE); break; }
        c->connected_state = 2;
        c->connected(info[0], info[1], info[2], info[3]);
        c->generic(seq, 0);
        break;
    case OP_GET:
        if (a == V_IP_ADDRESSES) { setting("ips", info[0], 256); c->str_received(seq, a, info[0], b, 0); }
        else if (a == V_SYSTEM_STATUS) c->int_received(seq, a, system_status, b, 0);
        else if (a == V_CURRENT_CATEGORY) c->int_received(seq, a, current_category, b, 0);
        else c->none_received(seq, a, b, ERR_NOT_FOUND);
        break;
    case OP_GETEX_INT: getex(c, seq, a, 1, b); break;
    case OP_GETEX_NONE: case OP_GETEX_STR: case OP_GETEX_BIN: getex(c, seq, a, 0, 0); break;
    case OP_SET_STR: set_value(c, seq, a, b, op, 0, s); break;
    case OP_SET_INT: set_value(c, seq, a, b, op, atoi(s), NULL); break;
    case OP_SET_BIN: case OP_SET_NONE: c->generic(seq, ERR_INVALID_ARG); break;
    case OP_START: start_item(c, seq, a, b); break;
    case OP_STOP: stop_item(c, seq); break;
    case OP_DELETE:
        if (is_deleted(a, b) || !(file = item_json(a, b)) || deleted_count == 256) { c->generic(seq, ERR_NOT_FOUND); break; }
        free(file);
        if (active_cat == a && active_item == b) stop_item(c, 0);
        deleted[deleted_count][0] = a; deleted[deleted_count++][1] = b;
        c->generic(seq, 0);
        c->item_deleted(a, b);
        break;
    case OP_SYS: system_action(c, seq, a); break;
    case OP_FILE_INFO:
        file = strstr(s, "..") ? NULL : read_file(s, &size);
        c->file_info(seq, file ? size : 0);
        free(file);
        break;
    case OP_DOWNLOAD:
        file = strstr(s, "..") ? NULL : read_file(s, &size);
        if (!file || a > size) c->generic(seq, ERR_NOT_FOUND);
        else stream(c, seq, file + a, size - a);
        free(file);
        break;
    }
    (void)slen;
}

/* ---- packets: [length][seq][op][a][b][text], integers as 4 bytes in host order ---- */
static int send_packet(pb_client *c, int op, int a, int b, const char *s, int slen) {
    if (!c->conn || !c->conn->established() || c->connected_state == 3) return 0;
    int seq = __sync_add_and_fetch(&seq_counter, 1);
    if (s && slen < 0) slen = (int)strlen(s);
    if (!s) slen = 0;
    int len = 20 + slen;
    char *p = malloc(len);
    int head[5] = { len, seq, op, a, b };
    memcpy(p, head, 20);
    if (slen) memcpy(p + 20, s, slen);
    int sent = c->conn->send(p, len);
    free(p);
    return sent == len ? seq : 0;
}

static int send_int(pb_client *c, int op, int a, int b, int value) {
    char s[16];
    snprintf(s, sizeof s, "%d", value);
    return send_packet(c, op, a, b, s, -1);
}

void pb_btconn_fire_recv_available(pb_btconn *conn) {
    if (!conn) return;
    for (;;) {
        if (conn->cap - conn->used < 4096) { conn->cap = conn->cap * 2 + 4096; conn->buf = realloc(conn->buf, conn->cap); }
        int n = conn->recv(conn->buf + conn->used, conn->cap - conn->used);
        if (n <= 0) break;
        conn->used += n;
    }
    while (conn->used >= 20) {
        int head[5];
        memcpy(head, conn->buf, 20);
        if (head[0] < 20) { conn->used = 0; break; } /* not a packet of ours: drop it */
        if (conn->used < head[0]) break;
        int slen = head[0] - 20;
        char *s = malloc(slen + 1);
        memcpy(s, conn->buf + 20, slen);
        s[slen] = 0;
        memmove(conn->buf, conn->buf + head[0], conn->used - head[0]);
        conn->used -= head[0];
        if (conn->client) handle(conn->client, head[1], head[2], head[3], head[4], s, slen);
        free(s);
    }
}

void pb_btconn_fire_send_available(pb_btconn *conn) { (void)conn; }
void pb_btconn_fire_connected(pb_btconn *conn) { (void)conn; }

void pb_btconn_fire_disconnected(pb_btconn *conn, int err) {
    pb_client *c = conn ? conn->client : NULL;
    (void)err;
    if (!c) return;
    int was = c->connected_state;
    c->connected_state = 3;
    if (was == 2 || was == 3) c->disconnected();
}

pb_btconn *pb_btconn_create(send_fn s, recv_fn r, close_fn cl, established_fn e) {
    pb_btconn *conn = calloc(1, sizeof *conn);
    conn->send = s; conn->recv = r; conn->close = cl; conn->established = e;
    return conn;
}

void pb_btconn_destroy(pb_btconn *conn) { if (conn) { free(conn->buf); free(conn); } }

/* ---- library ---- */
int pb_init(void) {
    const char *dir = getenv("BELLAVEL_DEVICE");
    if (dir && *dir) snprintf(device_dir, sizeof device_dir, "%s", dir);
    else {
        Dl_info info;
        char *slash;
        if (!dladdr((void *)pb_init, &info) || !info.dli_fname) return -1;
        snprintf(device_dir, sizeof device_dir, "%s", info.dli_fname);
        slash = strrchr(device_dir, '/');
        if (slash) strcpy(slash + 1, "device"); else strcpy(device_dir, "device");
    }
    return 0;
}

int pb_test(void) { return 0; }
void pb_uninit(void) { load_controls(0); }

pb_client *pb_client_create(void *a0, void *a1, void *a2, void *a3, void *a4, void *a5, void *a6, void *a7, void *a8, void *a9,
                            void *a10, void *a11, void *a12, void *a13, void *a14, void *a15, void *a16, void *a17, void *a18, void *a19) {
    pb_client *c = calloc(1, sizeof *c);
    void *fns[20] = { a0, a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11, a12, a13, a14, a15, a16, a17, a18, a19 };
    memcpy(&c->connected, fns, sizeof fns); /* the callbacks, in the struct's order */
    return c;
}

void pb_client_destroy(pb_client *c) {
    if (c && c->conn && c->conn->client == c) c->conn->client = NULL; /* its connection may outlive it */
    free(c);
}

/* Starts a session over the connection; its answer (onConnected and the generic response with
 * this seq, or ERR_VERSION_INCOMPATIBLE) arrives once the device has read the hello packet. */
int pb_client_connect(pb_client *c, pb_btconn *conn) {
    if (!conn || !conn->established() || pb_init() != 0) return 0; /* the data folder setting is read again */
    /* and the device starts from its data folder: nothing deleted, nothing playing */
    deleted_count = active_cat = active_item = current_category = system_status = 0;
    load_controls(0);
    c->conn = conn;
    conn->client = c;
    c->connected_state = 1;
    int seq = send_packet(c, OP_HELLO, 0, 0, NULL, 0);
    if (!seq) c->connected_state = 3;
    return seq;
}

void pb_client_disconnect(pb_client *c) { disconnect_client(c); }
int pb_client_is_connected(pb_client *c) { return c->connected_state == 2; }
int pb_client_is_disconnected(pb_client *c) { return c->connected_state == 3 || c->connected_state == 0; }

int pb_client_set_value_string(pb_client *c, int id, int arg, const char *v) { return send_packet(c, OP_SET_STR, id, arg, v, -1); }
int pb_client_set_value_int(pb_client *c, int id, int arg, int v) { return send_int(c, OP_SET_INT, id, arg, v); }
int pb_client_set_value_binary(pb_client *c, int id, int arg, const void *v, int len) { return send_packet(c, OP_SET_BIN, id, arg, v, len); }
int pb_client_set_value_invalid(pb_client *c, int id, int arg) { return send_packet(c, OP_SET_NONE, id, arg, NULL, 0); }
int pb_client_get_value(pb_client *c, int id, int arg) { return send_packet(c, OP_GET, id, arg, NULL, 0); }
int pb_client_get_value_ex_string(pb_client *c, int id, const char *arg) { return send_packet(c, OP_GETEX_STR, id, 0, arg, -1); }
int pb_client_get_value_ex_int(pb_client *c, int id, int arg) { return send_packet(c, OP_GETEX_INT, id, arg, NULL, 0); }
int pb_client_get_value_ex_binary(pb_client *c, int id, const void *arg, int len) { return send_packet(c, OP_GETEX_BIN, id, 0, arg, len); }
int pb_client_get_value_ex_invalid(pb_client *c, int id) { return send_packet(c, OP_GETEX_NONE, id, 0, NULL, 0); }
int pb_client_start_item(pb_client *c, int cat, int item) { return send_packet(c, OP_START, cat, item, NULL, 0); }
int pb_client_stop_active_item(pb_client *c) { return send_packet(c, OP_STOP, 0, 0, NULL, 0); }
int pb_client_delete_item(pb_client *c, int cat, int item) { return send_packet(c, OP_DELETE, cat, item, NULL, 0); }
int pb_client_exec_system_action_string(pb_client *c, int action, const char *arg) { return send_packet(c, OP_SYS, action, 0, arg, -1); }
int pb_client_exec_system_action_int(pb_client *c, int action, int arg) { return send_int(c, OP_SYS, action, 0, arg); }
int pb_client_exec_system_action_binary(pb_client *c, int action, const void *arg, int len) { return send_packet(c, OP_SYS, action, 0, arg, len); }
int pb_client_exec_system_action_invalid(pb_client *c, int action) { return send_packet(c, OP_SYS, action, 0, NULL, 0); }
int pb_client_get_file_information(pb_client *c, const char *path) { return send_packet(c, OP_FILE_INFO, 0, 0, path, -1); }
int pb_client_start_file_download(pb_client *c, const char *path, int offset) { return send_packet(c, OP_DOWNLOAD, offset, 0, path, -1); }
