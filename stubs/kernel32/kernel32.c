// Stand-in: the host OS's GetPrivateProfileStringW (ini lookup, UTF-16), enough of it for the add-in to run.
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef uint16_t wc;

/* UTF-16 to UTF-8, for the file name. */
static char *to_utf8(const wc *s)
{
	size_t n = 0, o = 0;
	while (s[n])
		n++;
	char *r = malloc(n * 3 + 1);
	for (size_t i = 0; i < n; i++)
	{
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80)
			r[o++] = c;
		else if (c < 0x800)
		{
			r[o++] = 0xC0 | c >> 6;
			r[o++] = 0x80 | (c & 0x3F);
		}
		else if (c < 0x10000)
		{
			r[o++] = 0xE0 | c >> 12;
			r[o++] = 0x80 | (c >> 6 & 0x3F);
			r[o++] = 0x80 | (c & 0x3F);
		}
		else
		{
			r[o++] = 0xF0 | c >> 18;
			r[o++] = 0x80 | (c >> 12 & 0x3F);
			r[o++] = 0x80 | (c >> 6 & 0x3F);
			r[o++] = 0x80 | (c & 0x3F);
		}
	}
	r[o] = 0;
	return r;
}

/* Reads a UTF-8 file into UTF-16, without a BOM; *len gets the length. NULL when it cannot be read. */
static wc *read_file(const wc *name, size_t *len)
{
	char *path = to_utf8(name);
	FILE *f = fopen(path, "rb");
	free(path);
	if (!f)
		return NULL;
	size_t cap = 4096, n = 0, k;
	unsigned char *b = malloc(cap);
	while ((k = fread(b + n, 1, cap - n, f)) > 0)
	{
		n += k;
		if (n == cap)
			b = realloc(b, cap *= 2);
	}
	fclose(f);
	wc *r = malloc((n + 1) * sizeof(wc));
	size_t i = (n >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) ? 3 : 0, o = 0;
	while (i < n)
	{
		uint32_t c = b[i++];
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more)
			c &= 0x3F >> more;
		while (more-- && i < n)
			c = c << 6 | (b[i++] & 0x3F);
		if (c >= 0x10000)
		{
			c -= 0x10000;
			r[o++] = 0xD800 | c >> 10;
			c = 0xDC00 | (c & 0x3FF);
		}
		r[o++] = c;
	}
	free(b);
	*len = o;
	return r;
}

static int is_space(wc c)
{
	return c == ' ' || c == '\t' || c == '\r' || c == '\n';
}

static wc lower(wc c)
{
	return c >= 'A' && c <= 'Z' ? c + 32 : c;
}

/* Case-insensitive compare of text[b..e) with the NUL-terminated name. */
static int same(const wc *t, size_t b, size_t e, const wc *name)
{
	size_t i = 0;
	for (; b + i < e; i++)
		if (!name[i] || lower(t[b + i]) != lower(name[i]))
			return 0;
	return name[i] == 0;
}

static int wlen(const wc *s)
{
	int n = 0;
	while (s && s[n])
		n++;
	return n;
}

/* Copies one value: nSize-1 chars at most, NUL-terminated. */
static int put_value(wc *out, int nSize, const wc *s, int n)
{
	if (nSize <= 0)
		return 0;
	if (n > nSize - 1)
		n = nSize - 1;
	for (int i = 0; i < n; i++)
		out[i] = s[i];
	out[n] = 0;
	return n;
}

/* Adds one name to a NUL-separated list; returns 0 once the buffer is full (cut with a double NUL). */
static int put_name(wc *out, int nSize, int *pos, const wc *s, int n)
{
	for (int i = 0; i <= n; i++)
	{
		if (*pos >= nSize - 2)
		{
			out[nSize - 2] = 0;
			out[nSize - 1] = 0;
			*pos = nSize - 2;
			return 0;
		}
		out[(*pos)++] = i < n ? s[i] : 0;
	}
	return 1;
}

int GetPrivateProfileStringW(const wc *lpAppName, const wc *lpKeyName, const wc *lpDefault,
	wc *lpReturnedString, int nSize, const wc *lpFileName)
{
	size_t len = 0;
	wc *t = lpFileName ? read_file(lpFileName, &len) : NULL;
	int list = !lpAppName || !lpKeyName, pos = 0, open = 1, inSection = 0;
	if (nSize <= 0)
		open = 0;
	else if (list && nSize < 2)
	{
		lpReturnedString[0] = 0;
		open = 0;
	}
	for (size_t i = 0; t && open && i < len;)
	{
		size_t b = i, e;
		while (i < len && t[i] != '\n')
			i++;
		e = i++;
		while (b < e && is_space(t[b]))
			b++;
		while (e > b && is_space(t[e - 1]))
			e--;
		if (b == e || t[b] == ';')
			continue;
		if (t[b] == '[')
		{
			size_t c = b + 1;
			while (c < e && t[c] != ']')
				c++;
			b++;
			while (b < c && is_space(t[b]))
				b++;
			while (c > b && is_space(t[c - 1]))
				c--;
			if (!lpAppName)
				open = put_name(lpReturnedString, nSize, &pos, t + b, c - b);
			else
				inSection = same(t, b, c, lpAppName);
			continue;
		}
		if (!lpAppName || !inSection)
			continue;
		size_t q = b;
		while (q < e && t[q] != '=')
			q++;
		if (q == e)
			continue;
		size_t ke = q, vb = q + 1;
		while (ke > b && is_space(t[ke - 1]))
			ke--;
		while (vb < e && is_space(t[vb]))
			vb++;
		if (!lpKeyName)
			open = put_name(lpReturnedString, nSize, &pos, t + b, ke - b);
		else if (same(t, b, ke, lpKeyName))
		{
			int r = put_value(lpReturnedString, nSize, t + vb, e - vb);
			free(t);
			return r;
		}
	}
	free(t);
	if (list)
	{
		if (open)
			lpReturnedString[pos] = 0;
		return pos;
	}
	return put_value(lpReturnedString, nSize, lpDefault, wlen(lpDefault));
}
