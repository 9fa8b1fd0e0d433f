/* Shared helpers of the stand-ins for the USB CAN dongle DLLs (DongleProvider.dll and
 * BootLoaderDLL.dll). The dongle is a device; these stand-ins simulate it and its bus from the
 * files in the folder named by DONGLE_SIM_DIR (default "stubs/dongle/bus"). */
#ifndef SIM_COMMON_H
#define SIM_COMMON_H

#include <ctype.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define EXPORT __attribute__((visibility("default")))

static inline const char *sim_dir(void)
{
    const char *d = getenv("DONGLE_SIM_DIR");
    return (d && *d) ? d : "stubs/dongle/bus";
}

static inline char *sim_path(char *buf, size_t size, const char *name)
{
    snprintf(buf, size, "%s/%s", sim_dir(), name);
    return buf;
}

/* Trims in place, returns the first non-blank character. */
static inline char *trim(char *s)
{
    char *e;
    while (*s && isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = '\0';
    return s;
}

/* Writes at most cap characters plus the NUL (Mono allocates Capacity+1 bytes). */
static inline void put_text(char *dst, size_t cap, const char *src)
{
    size_t n;
    if (!dst)
        return;
    n = strlen(src);
    if (n > cap)
        n = cap;
    memcpy(dst, src, n);
    dst[n] = '\0';
}

static inline void put_fmt(char *dst, size_t cap, const char *fmt, ...)
{
    char tmp[1024];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(tmp, sizeof tmp, fmt, ap);
    va_end(ap);
    put_text(dst, cap, tmp);
}

/* "//./COM3" -> "COM3" */
static inline const char *strip_port(const char *port)
{
    if (!port)
        return "";
    if (strncmp(port, "//./", 4) == 0 || strncmp(port, "\\\\.\\", 4) == 0)
        return port + 4;
    return port;
}

/* A port is plugged when the ports file lists it; the file is read on every call. */
static inline int port_plugged(const char *port)
{
    char path[1024], line[256];
    const char *want = strip_port(port);
    int found = 0;
    FILE *f = fopen(sim_path(path, sizeof path, "ports"), "r");
    if (!f || !*want)
    {
        if (f)
            fclose(f);
        return 0;
    }
    while (!found && fgets(line, sizeof line, f))
    {
        char *p = trim(line);
        if (*p && strcasecmp(strip_port(p), want) == 0)
            found = 1;
    }
    fclose(f);
    return found;
}

#endif
