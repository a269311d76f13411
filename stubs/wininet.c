/*
 * Stand-in for wininet.dll on Linux: the two cookie calls that BrowserHelper imports.
 * Built as libwininet.so, which Mono loads for DllImport("wininet.dll") when this folder is on
 * LD_LIBRARY_PATH. Cookies are kept in memory for the life of the process, per host of the URL.
 * Strings: the URL and buffer of InternetGetCookieEx come as UTF-16 (CharSet.Unicode), those of
 * InternetSetCookieEx as UTF-8 (CharSet.Auto under Mono). Errors are reported through errno,
 * which Marshal.GetLastWin32Error reads.
 */
#include <errno.h>
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 0x7A
#define ERROR_INVALID_PARAMETER 0x57
#define ERROR_NO_MORE_ITEMS 0x103

typedef struct cookie
{
    char *host;
    char *name;
    char *pair;
    struct cookie *next;
} cookie;

static cookie *cookies;

/* The host of a URL: after "scheme://", up to the port, path, query or fragment. */
static char *url_host(const char *url)
{
    const char *start = strstr(url, "://");
    start = start ? start + 3 : url;
    return strndup(start, strcspn(start, ":/?#"));
}

/* Converts in_len bytes of text into out, which holds out_len bytes; returns the bytes written. */
static size_t convert(const char *to, const char *from, const void *text, size_t in_len, void *out, size_t out_len)
{
    char *in = (char *)text, *dst = out;
    iconv_t cd = iconv_open(to, from);
    iconv(cd, &in, &in_len, &dst, &out_len);
    iconv_close(cd);
    return dst - (char *)out;
}

int InternetSetCookieEx(const char *url, const char *cookie_name, const char *cookie_data, uint32_t flags, void *reserved)
{
    if (url == NULL || cookie_data == NULL)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    char *host = url_host(url);
    char *name = strndup(cookie_data, strcspn(cookie_data, "="));
    cookie **slot = &cookies;
    while (*slot != NULL && (strcmp((*slot)->host, host) != 0 || strcmp((*slot)->name, name) != 0))
    {
        slot = &(*slot)->next;
    }
    if (*slot == NULL)
    {
        *slot = calloc(1, sizeof(cookie));
        (*slot)->host = host;
        (*slot)->name = name;
    }
    else
    {
        free(host);
        free(name);
        free((*slot)->pair);
    }
    (*slot)->pair = strdup(cookie_data);
    return 1;
}

int InternetGetCookieEx(const uint16_t *url, const uint16_t *cookie_name, uint16_t *cookie_data, uint32_t *size, uint32_t flags, void *reserved)
{
    if (url == NULL || size == NULL)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    size_t units = 0;
    while (url[units]) units++;
    char *url8 = calloc(units * 3 + 1, 1);
    convert("UTF-8", "UTF-16LE", url, units * 2, url8, units * 3);
    char *host = url_host(url8);
    free(url8);

    /* The host's pairs, in the order first set, joined by "; ". */
    size_t len = 0;
    for (cookie *c = cookies; c != NULL; c = c->next)
    {
        if (strcmp(c->host, host) == 0) len += strlen(c->pair) + 2;
    }
    char *joined = calloc(len + 1, 1);
    for (cookie *c = cookies; c != NULL; c = c->next)
    {
        if (strcmp(c->host, host) != 0) continue;
        if (*joined) strcat(joined, "; ");
        strcat(joined, c->pair);
    }
    free(host);
    if (*joined == '\0')
    {
        free(joined);
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }

    /* UTF-16 needs at most one unit per UTF-8 byte; the size is counted in units with the NUL. */
    size_t bytes = strlen(joined);
    uint16_t *wide = calloc(bytes + 1, 2);
    uint32_t needed = convert("UTF-16LE", "UTF-8", joined, bytes, wide, bytes * 2) / 2 + 1;
    free(joined);

    int ok = 1;
    if (cookie_data == NULL)
    {
        *size = needed;
    }
    else if (*size < needed)
    {
        *size = needed;
        errno = ERROR_INSUFFICIENT_BUFFER;
        ok = 0;
    }
    else
    {
        memcpy(cookie_data, wide, needed * 2);
        *size = needed - 1;
    }
    free(wide);
    return ok;
}
