/*
 * Stand-in for Windows' kernel32 INI calls, WritePrivateProfileStringW and
 * GetPrivateProfileStringW, the two that IniStatic's PInvokeIni imports. Mono sends
 * kernel32.dll imports to the process itself, so this library is loaded with LD_PRELOAD.
 * Strings arrive as UTF-16; the file is UTF-8 text with CRLF line ends. Sections and keys
 * match ignoring case. Each call holds a lock on the file while it reads and rewrites it.
 */
#include <fcntl.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <unistd.h>

typedef uint16_t wchar16;

/* Converts len bytes of in between two encodings into out, at most cap bytes; iconv stops
 * before a character that does not fit. Gives the bytes written. */
static size_t convert(const char *to, const char *from, const void *in, size_t len, void *out, size_t cap)
{
    iconv_t cd = iconv_open(to, from);
    char *i = (char *)in, *o = out;
    size_t left = cap;
    iconv(cd, &i, &len, &o, &left);
    iconv_close(cd);
    return cap - left;
}

/* UTF-16 to a new UTF-8 string; NULL stays NULL. */
static char *to_utf8(const wchar16 *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1);
    out[convert("UTF-8", "UTF-16LE", s, n * 2, out, n * 3)] = 0;
    return out;
}

/* UTF-8 of length len into buf, at most size-1 UTF-16 units and a NUL; gives the units copied. */
static uint32_t from_utf8(const char *s, size_t len, wchar16 *buf, uint32_t size)
{
    if (size == 0) return 0;
    uint32_t n = convert("UTF-16LE", "UTF-8", s, len, buf, (size_t)(size - 1) * 2) / 2;
    buf[n] = 0;
    return n;
}

static char *read_all(int fd, size_t *len)
{
    size_t cap = 4096;
    char *data = malloc(cap);
    ssize_t r;
    *len = 0;
    while ((r = read(fd, data + *len, cap - *len)) > 0) {
        *len += r;
        if (*len == cap) data = realloc(data, cap *= 2);
    }
    return data;
}

static int is_blank(char c) { return c == ' ' || c == '\t'; }

/* Trims the blanks around [*b, *e). */
static void trim(const char **b, const char **e)
{
    while (*b < *e && is_blank(**b)) (*b)++;
    while (*e > *b && is_blank((*e)[-1])) (*e)--;
}

static int equals_i(const char *b, const char *e, const char *name)
{
    return (size_t)(e - b) == strlen(name) && strncasecmp(b, name, e - b) == 0;
}

/* Splits the line [b, e) without its CR: 1 for "[section]" (name in *nb, *ne), 2 for "key=...",
 * with the key in *nb, *ne and the value in *vb, *ve, else 0. */
static int parse_line(const char *b, const char *e, const char **nb, const char **ne,
                      const char **vb, const char **ve)
{
    trim(&b, &e);
    const char *close = memchr(b, ']', e - b), *eq = memchr(b, '=', e - b);
    if (b < e && *b == '[' && close) {
        *nb = b + 1; *ne = close;
        return 1;
    }
    if (!eq) return 0;
    *nb = b; *ne = eq; *vb = eq + 1; *ve = e;
    trim(nb, ne);
    trim(vb, ve);
    return 2;
}

/* Finds the line of key in section: sets *line and *line_end around it (CRLF included), or,
 * when the key is missing, *line to the end of the section's last non-blank line (NULL when
 * the section is missing). */
static int find_key(const char *data, size_t len, const char *section, const char *key,
                    const char **line, const char **line_end)
{
    const char *p = data, *end = data + len, *nb, *ne, *vb, *ve;
    int in_section = 0;
    *line = NULL;
    while (p < end) {
        const char *nl = memchr(p, '\n', end - p), *next = nl ? nl + 1 : end;
        const char *e = nl ? nl : end;
        if (e > p && e[-1] == '\r') e--;
        int kind = parse_line(p, e, &nb, &ne, &vb, &ve);
        if (kind == 1) {
            if (in_section) return 0;
            in_section = equals_i(nb, ne, section);
            if (in_section) *line = next;
        } else if (in_section) {
            if (kind == 2 && equals_i(nb, ne, key)) {
                *line = p; *line_end = next;
                return 1;
            }
            const char *b = p;
            trim(&b, &e);
            if (b < e) *line = next;
        }
        p = next;
    }
    return 0;
}

uint32_t WritePrivateProfileStringW(const wchar16 *wsection, const wchar16 *wkey,
                                    const wchar16 *wvalue, const wchar16 *wpath)
{
    if (!wsection || !wkey || !wpath) return 0;
    char *path = to_utf8(wpath);
    int fd = open(path, wvalue ? O_RDWR | O_CREAT : O_RDWR, 0666);
    free(path);
    if (fd < 0) return 0;
    flock(fd, LOCK_EX);

    char *section = to_utf8(wsection), *key = to_utf8(wkey), *value = to_utf8(wvalue);
    size_t len, add_len = strlen(section) + strlen(key) + (value ? strlen(value) : 0) + 16;
    char *data = read_all(fd, &len), *add = malloc(add_len), *out = malloc(len + add_len);
    const char *line, *line_end, *pre = "";
    size_t head, tail, n = 0;
    int found = find_key(data, len, section, key, &line, &line_end);

    head = tail = found || line ? (size_t)(line - data) : len;
    if (found) tail = line_end - data;
    else if (head > 0 && data[head - 1] != '\n') pre = "\r\n";
    if (!value) add[0] = 0;
    else if (found || line) snprintf(add, add_len, "%s%s=%s\r\n", pre, key, value);
    else snprintf(add, add_len, "%s[%s]\r\n%s=%s\r\n", pre, section, key, value);
    memcpy(out, data, head); n = head;
    memcpy(out + n, add, strlen(add)); n += strlen(add);
    memcpy(out + n, data + tail, len - tail); n += len - tail;

    int ok = lseek(fd, 0, SEEK_SET) == 0 && ftruncate(fd, 0) == 0 && write(fd, out, n) == (ssize_t)n;
    close(fd);
    free(section); free(key); free(value); free(data); free(add); free(out);
    return ok;
}

uint32_t GetPrivateProfileStringW(const wchar16 *wsection, const wchar16 *wkey,
                                  const wchar16 *wdefault, wchar16 *buf, uint32_t size,
                                  const wchar16 *wpath)
{
    char *path = to_utf8(wpath), *def = to_utf8(wdefault);
    uint32_t copied = from_utf8(def ? def : "", def ? strlen(def) : 0, buf, size);
    int fd = (wsection && wkey && path) ? open(path, O_RDONLY) : -1;
    free(path);
    if (fd >= 0) {
        flock(fd, LOCK_SH);
        char *section = to_utf8(wsection), *key = to_utf8(wkey);
        size_t len;
        char *data = read_all(fd, &len);
        const char *line, *line_end, *nb, *ne, *vb, *ve;
        close(fd);
        if (find_key(data, len, section, key, &line, &line_end)) {
            const char *e = line_end;
            while (e > line && (e[-1] == '\n' || e[-1] == '\r')) e--;
            parse_line(line, e, &nb, &ne, &vb, &ve);
            copied = from_utf8(vb, ve - vb, buf, size);
        }
        free(section); free(key); free(data);
    }
    free(def);
    return copied;
}
