/*
 * Stand-in for the native text-encoding libraries TECkit_x86.dll (the converter engine) and
 * TECkit_Compiler_x86.dll (the mapping compiler), which the code calls by DllImport in
 * 006_Synozo/src/Teckit.cs and which can't be had here. Both DLL names are mapped to this one
 * library (libTECkit_stub.so) by Synozo.dll.config, because the engine reads the tables the
 * compiler keeps.
 *
 * It is NOT the real library and does not read its mapping language. Its own plain mapping
 * format, one pair a line:
 *
 *     # comment
 *     A9  00E9      byte (or code point) 0xA9 on the left <-> U+00E9 on the Unicode side
 *
 * both numbers in hex (an optional 0x or U+ prefix is allowed). Forward conversion maps each
 * left-side unit (a byte, or a code point when the input form is Unicode) to its right-side code
 * point; the reverse maps back. A unit without a pair passes unchanged when it is below 0x80 or
 * when both sides are Unicode; otherwise it becomes U+FFFD (forward) or '?' (reverse) and the
 * status carries the "used replacement" warning (0x100).
 *
 * A compiled table is "qMap", a 4-byte little-endian pair count, then the pairs (4+4 bytes,
 * little endian). TECkit_Compile keeps its tables in this library and hands back a small
 * integer handle (1..MAX_TABLES) in place of an address, since the managed side holds it in an
 * int; TECkit_CreateConverter accepts either such a handle with the length it came with, or a
 * pointer to a compiled table in memory.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MAX_TABLES 256
#define MAX_CONVERTERS 1024

#define FORM_BYTES 1
#define FORM_UTF8 2
#define FORM_UTF16LE 4

#define STATUS_NO_ERROR 0
#define STATUS_OUTPUT_FULL 1
#define STATUS_USED_REPLACEMENT 0x100
#define STATUS_INVALID_FORM -1
#define STATUS_INVALID_TABLE -2
#define STATUS_INVALID_CONVERTER -3
#define STATUS_COMPILE_ERROR -4
#define STATUS_NO_ROOM -5

typedef struct {
	uint32_t left;
	uint32_t right;
} Pair;

typedef struct {
	Pair *pairs;
	uint32_t count;
	int forward;
	int inForm;
	int outForm;
} Converter;

typedef struct {
	unsigned char *data;
	int length;
} Table;

static Table tables[MAX_TABLES + 1];
static Converter *converters[MAX_CONVERTERS + 1];

/* ---- compiler ---- */

static int parse_number(const char **pp, const char *end, uint32_t *value)
{
	const char *p = *pp;
	uint32_t v = 0;
	int digits = 0;
	if (end - p >= 2 && p[0] == '0' && (p[1] == 'x' || p[1] == 'X'))
		p += 2;
	else if (end - p >= 2 && (p[0] == 'U' || p[0] == 'u') && p[1] == '+')
		p += 2;
	while (p < end) {
		char c = *p;
		int d;
		if (c >= '0' && c <= '9') d = c - '0';
		else if (c >= 'a' && c <= 'f') d = c - 'a' + 10;
		else if (c >= 'A' && c <= 'F') d = c - 'A' + 10;
		else break;
		v = v * 16 + (uint32_t)d;
		if (v > 0x10FFFF)
			return 0;
		digits++;
		p++;
	}
	*pp = p;
	*value = v;
	return digits > 0;
}

static void put32(unsigned char *p, uint32_t v)
{
	p[0] = (unsigned char)v;
	p[1] = (unsigned char)(v >> 8);
	p[2] = (unsigned char)(v >> 16);
	p[3] = (unsigned char)(v >> 24);
}

static uint32_t get32(const unsigned char *p)
{
	return (uint32_t)p[0] | ((uint32_t)p[1] << 8) | ((uint32_t)p[2] << 16) | ((uint32_t)p[3] << 24);
}

int TECkit_Compile(const char *text, int len, unsigned char doCompression, void *errFunc, void *userData,
	int *outTableAddress, int *outLength)
{
	const char *p = text, *end = text + (len > 0 ? len : 0);
	uint32_t count = 0, capacity = 64;
	Pair *pairs = malloc(capacity * sizeof(Pair));
	int handle;
	unsigned char *out;
	uint32_t i;
	(void)doCompression; (void)errFunc; (void)userData;
	*outTableAddress = 0;
	*outLength = 0;
	if (!pairs)
		return STATUS_NO_ROOM;
	/* a UTF-8 signature at the start is skipped */
	if (end - p >= 3 && (unsigned char)p[0] == 0xEF && (unsigned char)p[1] == 0xBB && (unsigned char)p[2] == 0xBF)
		p += 3;
	while (p < end) {
		const char *lineEnd = memchr(p, '\n', (size_t)(end - p));
		const char *q;
		uint32_t left, right;
		if (!lineEnd)
			lineEnd = end;
		q = p;
		while (q < lineEnd && (*q == ' ' || *q == '\t' || *q == '\r')) q++;
		if (q < lineEnd && *q != '#') {
			if (!parse_number(&q, lineEnd, &left))
				goto bad;
			while (q < lineEnd && (*q == ' ' || *q == '\t')) q++;
			if (!parse_number(&q, lineEnd, &right))
				goto bad;
			while (q < lineEnd && (*q == ' ' || *q == '\t' || *q == '\r')) q++;
			if (q < lineEnd && *q != '#')
				goto bad;
			if (count == capacity) {
				Pair *bigger = realloc(pairs, capacity * 2 * sizeof(Pair));
				if (!bigger)
					goto bad;
				pairs = bigger;
				capacity *= 2;
			}
			pairs[count].left = left;
			pairs[count].right = right;
			count++;
		}
		p = lineEnd < end ? lineEnd + 1 : end;
	}
	for (handle = 1; handle <= MAX_TABLES; handle++)
		if (!tables[handle].data)
			break;
	if (handle > MAX_TABLES) {
		free(pairs);
		return STATUS_NO_ROOM;
	}
	out = malloc(8 + (size_t)count * 8);
	if (!out) {
		free(pairs);
		return STATUS_NO_ROOM;
	}
	memcpy(out, "qMap", 4);
	put32(out + 4, count);
	for (i = 0; i < count; i++) {
		put32(out + 8 + i * 8, pairs[i].left);
		put32(out + 12 + i * 8, pairs[i].right);
	}
	free(pairs);
	tables[handle].data = out;
	tables[handle].length = (int)(8 + count * 8);
	*outTableAddress = handle;
	*outLength = tables[handle].length;
	return STATUS_NO_ERROR;
bad:
	free(pairs);
	return STATUS_COMPILE_ERROR;
}

int TECkit_DisposeCompiled(int tableAddress)
{
	if (tableAddress < 1 || tableAddress > MAX_TABLES || !tables[tableAddress].data)
		return STATUS_INVALID_TABLE;
	free(tables[tableAddress].data);
	tables[tableAddress].data = NULL;
	tables[tableAddress].length = 0;
	return STATUS_NO_ERROR;
}

/* ---- engine ---- */

static int valid_form(int form)
{
	return form == FORM_BYTES || form == FORM_UTF8 || form == FORM_UTF16LE;
}

int TECkit_CreateConverter(const unsigned char *mapping, int mappingSize, unsigned char mapForward,
	int sourceForm, int targetForm, int *converter)
{
	/* The managed side passes either a pointer to a compiled table or, in an int, a handle from
	   TECkit_Compile; a handle is recognised by its low 32 bits naming a live table of the same
	   length. */
	uint32_t low = (uint32_t)(uintptr_t)mapping;
	const unsigned char *table = mapping;
	Converter *c;
	uint32_t count, i;
	int slot;
	*converter = 0;
	if (low >= 1 && low <= MAX_TABLES && tables[low].data && tables[low].length == mappingSize)
		table = tables[low].data;
	if (!valid_form(sourceForm) || !valid_form(targetForm))
		return STATUS_INVALID_FORM;
	if (!table || mappingSize < 8 || memcmp(table, "qMap", 4) != 0)
		return STATUS_INVALID_TABLE;
	count = get32(table + 4);
	if ((uint64_t)count * 8 + 8 > (uint64_t)mappingSize)
		return STATUS_INVALID_TABLE;
	for (slot = 1; slot <= MAX_CONVERTERS; slot++)
		if (!converters[slot])
			break;
	if (slot > MAX_CONVERTERS)
		return STATUS_NO_ROOM;
	c = calloc(1, sizeof(Converter));
	if (!c)
		return STATUS_NO_ROOM;
	c->pairs = malloc((count ? count : 1) * sizeof(Pair));
	if (!c->pairs) {
		free(c);
		return STATUS_NO_ROOM;
	}
	for (i = 0; i < count; i++) {
		c->pairs[i].left = get32(table + 8 + i * 8);
		c->pairs[i].right = get32(table + 12 + i * 8);
	}
	c->count = count;
	c->forward = mapForward != 0;
	c->inForm = sourceForm;
	c->outForm = targetForm;
	converters[slot] = c;
	*converter = slot;
	return STATUS_NO_ERROR;
}

static Converter *lookup(int handle)
{
	if (handle < 1 || handle > MAX_CONVERTERS)
		return NULL;
	return converters[handle];
}

int TECkit_DisposeConverter(int handle)
{
	Converter *c = lookup(handle);
	if (!c)
		return STATUS_INVALID_CONVERTER;
	free(c->pairs);
	free(c);
	converters[handle] = NULL;
	return STATUS_NO_ERROR;
}

int TECkit_ResetConverter(int handle)
{
	/* the stand-in keeps no state between buffers */
	return lookup(handle) ? STATUS_NO_ERROR : STATUS_INVALID_CONVERTER;
}

/* Reads one unit of the given form; returns the number of bytes used, 0 at the end. */
static int read_unit(int form, const unsigned char *p, int left, uint32_t *unit)
{
	if (left <= 0)
		return 0;
	if (form == FORM_BYTES) {
		*unit = p[0];
		return 1;
	}
	if (form == FORM_UTF16LE) {
		uint32_t u;
		if (left < 2) {
			*unit = 0xFFFD;
			return left;
		}
		u = (uint32_t)p[0] | ((uint32_t)p[1] << 8);
		if (u >= 0xD800 && u <= 0xDBFF && left >= 4) {
			uint32_t lo = (uint32_t)p[2] | ((uint32_t)p[3] << 8);
			if (lo >= 0xDC00 && lo <= 0xDFFF) {
				*unit = 0x10000 + ((u - 0xD800) << 10) + (lo - 0xDC00);
				return 4;
			}
		}
		*unit = u;
		return 2;
	}
	/* UTF-8 */
	{
		unsigned char b = p[0];
		int n, i;
		uint32_t u;
		if (b < 0x80) { *unit = b; return 1; }
		if ((b & 0xE0) == 0xC0) { n = 2; u = b & 0x1F; }
		else if ((b & 0xF0) == 0xE0) { n = 3; u = b & 0x0F; }
		else if ((b & 0xF8) == 0xF0) { n = 4; u = b & 0x07; }
		else { *unit = 0xFFFD; return 1; }
		if (left < n) { *unit = 0xFFFD; return left; }
		for (i = 1; i < n; i++) {
			if ((p[i] & 0xC0) != 0x80) { *unit = 0xFFFD; return i; }
			u = (u << 6) | (p[i] & 0x3F);
		}
		*unit = u;
		return n;
	}
}

/* Writes one unit in the given form; returns the bytes written, -1 when there is no room. */
static int write_unit(int form, uint32_t u, unsigned char *p, int room, int *replaced)
{
	if (form == FORM_BYTES) {
		if (u > 0xFF) {
			u = '?';
			*replaced = 1;
		}
		if (room < 1) return -1;
		p[0] = (unsigned char)u;
		return 1;
	}
	if (form == FORM_UTF16LE) {
		if (u >= 0x10000) {
			uint32_t v = u - 0x10000;
			uint32_t hi = 0xD800 + (v >> 10), lo = 0xDC00 + (v & 0x3FF);
			if (room < 4) return -1;
			p[0] = (unsigned char)hi; p[1] = (unsigned char)(hi >> 8);
			p[2] = (unsigned char)lo; p[3] = (unsigned char)(lo >> 8);
			return 4;
		}
		if (room < 2) return -1;
		p[0] = (unsigned char)u; p[1] = (unsigned char)(u >> 8);
		return 2;
	}
	if (u < 0x80) {
		if (room < 1) return -1;
		p[0] = (unsigned char)u;
		return 1;
	}
	if (u < 0x800) {
		if (room < 2) return -1;
		p[0] = (unsigned char)(0xC0 | (u >> 6)); p[1] = (unsigned char)(0x80 | (u & 0x3F));
		return 2;
	}
	if (u < 0x10000) {
		if (room < 3) return -1;
		p[0] = (unsigned char)(0xE0 | (u >> 12)); p[1] = (unsigned char)(0x80 | ((u >> 6) & 0x3F));
		p[2] = (unsigned char)(0x80 | (u & 0x3F));
		return 3;
	}
	if (room < 4) return -1;
	p[0] = (unsigned char)(0xF0 | (u >> 18)); p[1] = (unsigned char)(0x80 | ((u >> 12) & 0x3F));
	p[2] = (unsigned char)(0x80 | ((u >> 6) & 0x3F)); p[3] = (unsigned char)(0x80 | (u & 0x3F));
	return 4;
}

static uint32_t map_unit(const Converter *c, uint32_t u, int *replaced)
{
	uint32_t i;
	int bothUnicode = c->inForm != FORM_BYTES && c->outForm != FORM_BYTES;
	for (i = 0; i < c->count; i++) {
		if (c->forward && c->pairs[i].left == u)
			return c->pairs[i].right;
		if (!c->forward && c->pairs[i].right == u)
			return c->pairs[i].left;
	}
	if (u < 0x80 || bothUnicode)
		return u;
	*replaced = 1;
	return c->forward ? 0xFFFD : '?';
}

int TECkit_ConvertBuffer(int handle, const unsigned char *inBuffer, int inLength, int *inUsed,
	unsigned char *outBuffer, int outLength, int *outUsed, unsigned char inputIsComplete)
{
	Converter *c = lookup(handle);
	int in = 0, out = 0, replaced = 0;
	(void)inputIsComplete;
	*inUsed = 0;
	*outUsed = 0;
	if (!c)
		return STATUS_INVALID_CONVERTER;
	while (in < inLength) {
		uint32_t unit;
		int used = read_unit(c->inForm, inBuffer + in, inLength - in, &unit);
		int written;
		if (used <= 0)
			break;
		if (unit == 0xFFFD && c->inForm != FORM_BYTES)
			replaced = 1;
		written = write_unit(c->outForm, map_unit(c, unit, &replaced), outBuffer + out, outLength - out, &replaced);
		if (written < 0) {
			*inUsed = in;
			*outUsed = out;
			return STATUS_OUTPUT_FULL | (replaced ? STATUS_USED_REPLACEMENT : 0);
		}
		in += used;
		out += written;
	}
	*inUsed = in;
	*outUsed = out;
	return STATUS_NO_ERROR | (replaced ? STATUS_USED_REPLACEMENT : 0);
}
