/*
 * STAND-IN for the native TOTR64Device discovery helper (TOTR64Device6.dll and TOTR64Device3.dll),
 * which is outside code not in this repository. Written from its callers in src/NativeMethods.cs
 * and SSDPDiscover: it sends an SSDP M-SEARCH for TR-064 devices by UDP to the gateway, keeps the
 * answers, hands out their headers, and reads each device description over HTTP for its service
 * types. Built into libtotr64device.so by the library's project file; Fendavel.RtrAgent.dll.config
 * maps both DLL names to it for Mono.
 */
#include <ctype.h>
#include <netdb.h>
#include <poll.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <netinet/in.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_INDEX 1413
#define MAX_ANSWERS 32
#define COLUMNS 5

/* GetSSDPData's types 1 to 5, in order. */
static const char *column_names[COLUMNS] = { "SERVER", "ST", "USN", "CACHE-CONTROL", "LOCATION" };

typedef struct {
    char *columns[COLUMNS];
} answer_t;

typedef struct {
    int trace;
    volatile int stop;
    int count;
    answer_t answers[MAX_ANSWERS];
} device_t;

static void trace(device_t *d, const char *format, ...)
{
    va_list args;
    if (!d->trace)
        return;
    va_start(args, format);
    fprintf(stderr, "totr64device: ");
    vfprintf(stderr, format, args);
    fprintf(stderr, "\n");
    va_end(args);
}

static char *copy(const char *text, size_t len)
{
    char *result = malloc(len + 1);
    memcpy(result, text, len);
    result[len] = 0;
    return result;
}

/* The value of header `name` in an HTTP-style message, or NULL. */
static char *header(const char *message, const char *name)
{
    size_t name_len = strlen(name);
    const char *line = message;
    while (line && *line) {
        const char *end = strchr(line, '\n');
        const char *colon = memchr(line, ':', end ? (size_t)(end - line) : strlen(line));
        if (colon && (size_t)(colon - line) == name_len && 0 == strncasecmp(line, name, name_len)) {
            const char *value = colon + 1;
            const char *stop = end ? end : value + strlen(value);
            while (value < stop && (*value == ' ' || *value == '\t'))
                value++;
            while (stop > value && isspace((unsigned char)stop[-1]))
                stop--;
            return copy(value, stop - value);
        }
        line = end ? end + 1 : NULL;
    }
    return NULL;
}

static long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000L + t.tv_nsec / 1000000L;
}

int TOTR64Device_Init(device_t **handle, int traceOn)
{
    device_t *d = calloc(1, sizeof(device_t));
    d->trace = traceOn;
    *handle = d;
    trace(d, "init");
    return ERROR_SUCCESS;
}

int TOTR64Device_Cleanup(device_t *d)
{
    int i, c;
    if (!d)
        return ERROR_SUCCESS;
    for (i = 0; i < d->count; i++)
        for (c = 0; c < COLUMNS; c++) {
            free(d->answers[i].columns[c]);
            d->answers[i].columns[c] = NULL;
        }
    d->count = 0;
    trace(d, "cleanup");
    return ERROR_SUCCESS;
}

int TOTR64Device_Break(device_t *d)
{
    if (d)
        d->stop = 1;
    return ERROR_SUCCESS;
}

int TOTR64Device_FindRouterExEx(const char *gateway, const char *adapter, unsigned int duration, device_t *d)
{
    struct sockaddr_in to, local;
    char request[512], buffer[2048];
    long deadline = now_ms() + duration;
    int sock, c;

    TOTR64Device_Cleanup(d);
    d->stop = 0;
    memset(&to, 0, sizeof to);
    to.sin_family = AF_INET;
    to.sin_port = htons(1900);
    if (!gateway || 1 != inet_pton(AF_INET, gateway, &to.sin_addr))
        return ERROR_INVALID_PARAMETER;
    sock = socket(AF_INET, SOCK_DGRAM, 0);
    if (adapter) {
        memset(&local, 0, sizeof local);
        local.sin_family = AF_INET;
        if (1 != inet_pton(AF_INET, adapter, &local.sin_addr) || 0 != bind(sock, (struct sockaddr *)&local, sizeof local)) {
            close(sock);
            return ERROR_INVALID_PARAMETER;
        }
    }
    snprintf(request, sizeof request,
             "M-SEARCH * HTTP/1.1\r\nHOST: %s:1900\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\n"
             "ST: urn:dslforum-org:device:InternetGatewayDevice:1\r\n\r\n", gateway);
    sendto(sock, request, strlen(request), 0, (struct sockaddr *)&to, sizeof to);
    trace(d, "M-SEARCH sent to %s:1900, waiting %u ms", gateway, duration);

    while (!d->stop && d->count < MAX_ANSWERS) {
        long left = deadline - now_ms();
        struct pollfd p = { sock, POLLIN, 0 };
        ssize_t n;
        if (left <= 0)
            break;
        if (poll(&p, 1, left < 50 ? (int)left : 50) <= 0)
            continue;
        n = recv(sock, buffer, sizeof buffer - 1, 0);
        if (n <= 0)
            continue;
        buffer[n] = 0;
        for (c = 0; c < COLUMNS; c++)
            d->answers[d->count].columns[c] = header(buffer, column_names[c]);
        trace(d, "answer %d: %s", d->count, d->answers[d->count].columns[4] ? d->answers[d->count].columns[4] : "(no location)");
        d->count++;
    }
    close(sock);
    return d->count > 0 ? ERROR_SUCCESS : ERROR_FILE_NOT_FOUND;
}

int TOTR64Device_FindRouterEx(const char *gateway, unsigned int duration, device_t *d)
{
    return TOTR64Device_FindRouterExEx(gateway, NULL, duration, d);
}

int TOTR64Device_GetSSDPData(unsigned int index, unsigned int type, char **buf, int *len, device_t *d)
{
    const char *value;
    if (index >= (unsigned int)d->count)
        return ERROR_INVALID_INDEX;
    value = (type >= 1 && type <= COLUMNS) ? d->answers[index].columns[type - 1] : NULL;
    *buf = value ? copy(value, strlen(value)) : NULL;
    *len = value ? (int)strlen(value) : 0;
    return ERROR_SUCCESS;
}

/* GETs an http://host[:port]/path location; returns the whole answer or NULL. */
static char *fetch(device_t *d, const char *location, char **host_port)
{
    char host[256], port[16] = "80", request[1024], *result = NULL;
    const char *rest, *path, *colon, *status;
    struct addrinfo hints, *address;
    struct timeval timeout = { 5, 0 };
    size_t size = 0;
    ssize_t n;
    int sock;

    if (0 != strncmp(location, "http://", 7))
        return NULL;
    rest = location + 7;
    path = strchr(rest, '/');
    if (!path)
        path = rest + strlen(rest);
    colon = memchr(rest, ':', path - rest);
    if ((size_t)((colon ? colon : path) - rest) >= sizeof host || (colon && (size_t)(path - colon) > sizeof port))
        return NULL;
    snprintf(host, sizeof host, "%.*s", (int)((colon ? colon : path) - rest), rest);
    if (colon)
        snprintf(port, sizeof port, "%.*s", (int)(path - colon - 1), colon + 1);

    memset(&hints, 0, sizeof hints);
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_STREAM;
    if (0 != getaddrinfo(host, port, &hints, &address))
        return NULL;
    sock = socket(AF_INET, SOCK_STREAM, 0);
    setsockopt(sock, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof timeout);
    if (0 == connect(sock, address->ai_addr, address->ai_addrlen)) {
        snprintf(request, sizeof request, "GET %s HTTP/1.0\r\nHost: %s:%s\r\nConnection: close\r\n\r\n",
                 *path ? path : "/", host, port);
        send(sock, request, strlen(request), 0);
        result = malloc(4097);
        while ((n = recv(sock, result + size, 4096, 0)) > 0) {
            size += n;
            result = realloc(result, size + 4097);
        }
        result[size] = 0;
    }
    close(sock);
    freeaddrinfo(address);
    trace(d, "GET %s: %s", location, result ? "answered" : "no connection");
    status = result ? strchr(result, ' ') : NULL;
    if (result && (!status || 0 != strncmp(status + 1, "200", 3))) {
        free(result);
        return NULL;
    }
    if (result) {
        *host_port = malloc(strlen(host) + strlen(port) + 2);
        sprintf(*host_port, "%s:%s", host, port);
    }
    return result;
}

int TOTR64Device_GetServiceList(unsigned int index, char **list, int *list_len, char **ip_port, int *ip_port_len, device_t *d)
{
    const char *location, *cursor;
    char *page, *host_port = NULL, *result;
    size_t size = 0;

    if (index >= (unsigned int)d->count)
        return ERROR_INVALID_INDEX;
    location = d->answers[index].columns[4];
    page = location ? fetch(d, location, &host_port) : NULL;
    if (!page)
        return ERROR_FILE_NOT_FOUND;

    result = malloc(strlen(page) + 1);
    for (cursor = page; (cursor = strstr(cursor, "<serviceType>")); ) {
        const char *end = strstr(cursor += 13, "</serviceType>");
        if (!end)
            break;
        if (size)
            result[size++] = '\n';
        memcpy(result + size, cursor, end - cursor);
        size += end - cursor;
        cursor = end;
    }
    result[size] = 0;
    free(page);
    *list = result;
    *list_len = (int)size;
    *ip_port = host_port;
    *ip_port_len = (int)strlen(host_port);
    return ERROR_SUCCESS;
}
