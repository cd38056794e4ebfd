/*
 * Stand-in for the native consistent-changes library cc32.dll, which 006_Synozo/src/CCTable.cs
 * calls by DllImport (a project's mapin.cct / mapout.cct tables) and which can't be had here.
 * Synozo.dll.config maps cc32.dll to this library (libCC_stub.so).
 *
 * It is NOT the real library and does not read its table language. Its own plain table format,
 * one rule a line:
 *
 *     c a comment line
 *     "from" > "to"          replace every "from" by "to"
 *     'ae' > xE6             an element is a quoted string ('...' or "..."), xHH (a byte in hex)
 *     d198 "x" > ""          or dNNN (a byte in decimal); elements are joined; "to" may be empty
 *
 * The input is scanned once from the start: at each position the longest matching "from" (the
 * first such rule on a tie) is replaced and scanning goes on after it; other bytes are copied.
 * When the output does not fit, the error callback is called with message index 1
 * (CC_MINERROR.MIN_BUFFER_TOO_SMALL on the managed side) and the output stops there.
 */
#include <stdlib.h>
#include <string.h>

#define MAX_HANDLES 256
#define MIN_BUFFER_TOO_SMALL 1

typedef int (*ErrorCallback)(int msgIndex, int wParam, int lParam, int *userData);

typedef struct {
	unsigned char *from;
	int fromLen;
	unsigned char *to;
	int toLen;
} Rule;

typedef struct {
	Rule *rules;
	int count;
	ErrorCallback callback;
} Table;

static Table *handles[MAX_HANDLES + 1];

static void free_table(Table *t)
{
	int i;
	for (i = 0; i < t->count; i++) {
		free(t->rules[i].from);
		free(t->rules[i].to);
	}
	free(t->rules);
	free(t);
}

/* Parses the elements of one side up to '>' or the end of the line; returns -1 on a fault. */
static int parse_side(const char **pp, const char *end, unsigned char **bytes, int *len, int stopAtArrow)
{
	const char *p = *pp;
	int cap = 16, n = 0;
	unsigned char *buf = malloc((size_t)cap);
	if (!buf)
		return -1;
	for (;;) {
		while (p < end && (*p == ' ' || *p == '\t' || *p == '\r')) p++;
		if (p >= end || (stopAtArrow && *p == '>'))
			break;
		if (n + (int)(end - p) + 4 > cap) {
			unsigned char *bigger;
			cap = n + (int)(end - p) + 16;
			bigger = realloc(buf, (size_t)cap);
			if (!bigger) { free(buf); return -1; }
			buf = bigger;
		}
		if (*p == '"' || *p == '\'') {
			char quote = *p++;
			while (p < end && *p != quote)
				buf[n++] = (unsigned char)*p++;
			if (p >= end) { free(buf); return -1; }
			p++;
		} else if (*p == 'x' || *p == 'd') {
			int base = *p == 'x' ? 16 : 10, digits = 0, v = 0;
			p++;
			while (p < end) {
				int d;
				if (*p >= '0' && *p <= '9') d = *p - '0';
				else if (base == 16 && *p >= 'a' && *p <= 'f') d = *p - 'a' + 10;
				else if (base == 16 && *p >= 'A' && *p <= 'F') d = *p - 'A' + 10;
				else break;
				v = v * base + d;
				digits++;
				p++;
			}
			if (!digits || v > 255) { free(buf); return -1; }
			buf[n++] = (unsigned char)v;
		} else {
			free(buf);
			return -1;
		}
	}
	*pp = p;
	*bytes = buf;
	*len = n;
	return 0;
}

int CCLoadTableFromBuffer(const char *text, int *handle)
{
	const char *p = text, *end;
	Table *t;
	int slot, cap = 16;
	*handle = 0;
	if (!text)
		return -1;
	end = text + strlen(text);
	for (slot = 1; slot <= MAX_HANDLES; slot++)
		if (!handles[slot])
			break;
	if (slot > MAX_HANDLES)
		return -1;
	t = calloc(1, sizeof(Table));
	if (!t)
		return -1;
	t->rules = malloc(cap * sizeof(Rule));
	if (!t->rules) { free(t); return -1; }
	if (end - p >= 3 && (unsigned char)p[0] == 0xEF && (unsigned char)p[1] == 0xBB && (unsigned char)p[2] == 0xBF)
		p += 3;
	while (p < end) {
		const char *lineEnd = memchr(p, '\n', (size_t)(end - p));
		const char *q = p;
		if (!lineEnd)
			lineEnd = end;
		while (q < lineEnd && (*q == ' ' || *q == '\t' || *q == '\r')) q++;
		if (q < lineEnd && !(*q == 'c' && (q + 1 == lineEnd || q[1] == ' ' || q[1] == '\t' || q[1] == '\r'))) {
			Rule r;
			if (parse_side(&q, lineEnd, &r.from, &r.fromLen, 1) != 0)
				goto bad;
			if (q >= lineEnd || *q != '>' || r.fromLen == 0) {
				free(r.from);
				goto bad;
			}
			q++;
			if (parse_side(&q, lineEnd, &r.to, &r.toLen, 0) != 0) {
				free(r.from);
				goto bad;
			}
			if (t->count == cap) {
				Rule *bigger = realloc(t->rules, (size_t)cap * 2 * sizeof(Rule));
				if (!bigger) { free(r.from); free(r.to); goto bad; }
				t->rules = bigger;
				cap *= 2;
			}
			t->rules[t->count++] = r;
		}
		p = lineEnd < end ? lineEnd + 1 : end;
	}
	handles[slot] = t;
	*handle = slot;
	return 0;
bad:
	free_table(t);
	return -1;
}

static Table *lookup(int handle)
{
	if (handle < 1 || handle > MAX_HANDLES)
		return NULL;
	return handles[handle];
}

int CCReinitializeTable(int handle)
{
	/* the stand-in keeps no state between buffers */
	return lookup(handle) ? 0 : -1;
}

int CCUnloadTable(int handle)
{
	Table *t = lookup(handle);
	if (!t)
		return -1;
	free_table(t);
	handles[handle] = NULL;
	return 0;
}

int CCSetErrorCallBack(int handle, ErrorCallback callback)
{
	Table *t = lookup(handle);
	if (!t)
		return -1;
	t->callback = callback;
	return 0;
}

int CCProcessBuffer(int handle, const unsigned char *in, int inLen, unsigned char *out, int *outLen)
{
	Table *t = lookup(handle);
	int room = *outLen, pos = 0, n = 0;
	if (!t)
		return -1;
	while (pos < inLen) {
		const unsigned char *put = in + pos;
		int putLen = 1, used = 1, i, best = -1;
		for (i = 0; i < t->count; i++) {
			Rule *r = &t->rules[i];
			if (r->fromLen <= inLen - pos && memcmp(in + pos, r->from, (size_t)r->fromLen) == 0
				&& (best < 0 || r->fromLen > t->rules[best].fromLen))
				best = i;
		}
		if (best >= 0) {
			put = t->rules[best].to;
			putLen = t->rules[best].toLen;
			used = t->rules[best].fromLen;
		}
		if (n + putLen > room) {
			*outLen = n;
			if (t->callback) {
				int userData = 0;
				t->callback(MIN_BUFFER_TOO_SMALL, 0, 0, &userData);
			}
			return MIN_BUFFER_TOO_SMALL;
		}
		memcpy(out + n, put, (size_t)putLen);
		n += putLen;
		pos += used;
	}
	*outLen = n;
	return 0;
}
