/* Stand-in for the Windows native SNI library (Microsoft.Data.SqlClient.SNI.<arch>.dll) that the .NET Framework
   build of Microsoft.Data.SqlClient calls, built for Linux so that the real client (and the Serilog MSSqlServer sink
   on it) runs under Mono. Plain TCP only: no TLS (the client is told encryption is not possible), no MARS, no
   named pipes or shared memory, no integrated security. Reads and writes complete at once, also when asked async.
   Also gives GetCurrentProcessId, the one kernel32 function the client calls on its way to a connection. */
#include <errno.h>
#include <netdb.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

typedef uint16_t wchar16;

typedef struct { int32_t DefaultUserDataLength; void *ConsumerKey, *fnReadComp, *fnWriteComp, *fnTrace, *fnAcceptComp;
                 uint32_t dwNumProts; void *rgListenInfo, *NodeAffinity; } SniConsumerInfo;
typedef struct { wchar16 *fqdn, *ipv4, *ipv6, *port; } SniDnsCacheInfo;
typedef struct { SniConsumerInfo ConsumerInfo; wchar16 *wszConnectionString, *HostNameInCertificate; int32_t networkLibrary;
                 uint8_t *szSPN; uint32_t cchSPN; uint8_t *szInstanceName; uint32_t cchInstanceName;
                 int32_t fOverrideLastConnectCache, fSynchronousConnection, timeout, fParallel;
                 uint8_t transparentNetworkResolution; int32_t totalTimeout, isAzureSqlServerEndpoint, ipAddressPreference;
                 SniDnsCacheInfo DNSCacheInfo; } SniClientConsumerInfo;
typedef struct { int32_t provider; wchar16 errorMessage[261]; int32_t nativeError; uint32_t sniError;
                 wchar16 *fileName, *function; uint32_t lineNumber; } SniError;

typedef struct { int fd; uint16_t port; uint8_t id[16]; } Conn;
typedef struct { uint8_t *data; uint32_t len, cap; } Packet;

enum { TCP_PROV = 7, SUCCESS = 0, WAIT_TIMEOUT = 258, FAIL = 1 };
enum { Q_CLIENT_ENCRYPT_POSSIBLE = 3, Q_CONN_PROVIDERNUM = 8, Q_CONN_CONNID = 9, Q_CONN_PEERPORT = 17,
       Q_SUPPORTS_EXTENDED_PROTECTION = 31, Q_CHANNEL_PROVIDES_AUTH = 32, Q_SUPPORTS_SYNC_OVER_ASYNC = 34 };

static __thread SniError last;

static uint32_t fail(uint32_t sniError, int nativeError, const char *what)
{
    memset(&last, 0, sizeof last);
    last.provider = TCP_PROV;
    last.sniError = sniError;
    last.nativeError = nativeError;
    char text[260];
    snprintf(text, sizeof text, "%s%s%s", what, nativeError ? ": " : "", nativeError ? strerror(nativeError) : "");
    for (int i = 0; text[i] && i < 260; i++) last.errorMessage[i] = (unsigned char)text[i];
    return FAIL;
}

void SNIGetLastError(SniError *e) { *e = last; }
uint32_t SNIInitialize(void *pmo) { return SUCCESS; }
uint32_t SNITerminate(void) { return SUCCESS; }
uint32_t GetCurrentProcessId(void) { return (uint32_t)getpid(); }

uint32_t SNIQueryInfo(int32_t queryType, void *info)
{
    if (queryType == Q_CLIENT_ENCRYPT_POSSIBLE) *(uint32_t *)info = 0;
    return SUCCESS;
}

/* "tcp:host,port", "host,port" or "host"; named instances and other protocols are refused. */
uint32_t SNIOpenSyncExWrapper(SniClientConsumerInfo *info, Conn **out)
{
    char spec[256] = { 0 };
    wchar16 *w = info->wszConnectionString;
    for (int i = 0; w && w[i] && i < 255; i++) spec[i] = (char)w[i];
    char *host = strncmp(spec, "tcp:", 4) == 0 ? spec + 4 : spec, *port = strchr(host, ',');
    if (port) *port++ = 0;
    if (strchr(host, '\\') || strchr(host, ':')) return fail(47, 0, "only TCP host,port addresses are supported");
    if (!strcmp(host, ".") || !strcmp(host, "(local)")) host = "127.0.0.1";
    struct addrinfo hints = { .ai_family = AF_UNSPEC, .ai_socktype = SOCK_STREAM }, *res, *a;
    if (getaddrinfo(host, port ? port : "1433", &hints, &res) != 0) return fail(26, 0, "server not found");
    int fd = -1, err = 0;
    for (a = res; a; a = a->ai_next)
    {
        fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
        if (fd >= 0 && connect(fd, a->ai_addr, a->ai_addrlen) == 0) break;
        err = errno;
        if (fd >= 0) close(fd);
        fd = -1;
    }
    freeaddrinfo(res);
    if (fd < 0) return fail(40, err, "could not open a connection");
    int one = 1;
    setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    Conn *c = calloc(1, sizeof *c);
    c->fd = fd;
    c->port = (uint16_t)atoi(port ? port : "1433");
    for (int i = 0; i < 16; i++) c->id[i] = (uint8_t)rand();
    *out = c;
    return SUCCESS;
}

uint32_t SNIOpenWrapper(void *consumerInfo, wchar16 *connect, Conn *parent, Conn **out, int32_t sync, int32_t ipPreference, void *dns)
{
    return fail(50, 0, "MARS sessions are not supported");
}

uint32_t SNICloseWrapper(Conn *c)
{
    if (c) { close(c->fd); free(c); }
    return SUCCESS;
}

uint32_t SNICheckConnectionWrapper(Conn *c)
{
    struct pollfd p = { c->fd, POLLIN, 0 };
    char b;
    if (poll(&p, 1, 0) > 0 && ((p.revents & (POLLERR | POLLHUP)) || recv(c->fd, &b, 1, MSG_PEEK | MSG_DONTWAIT) == 0))
        return fail(2, 0, "connection closed");
    return SUCCESS;
}

uint32_t SNIAddProviderWrapper(Conn *c, int32_t provider, void *info) { return fail(50, 0, "TLS and MARS are not supported"); }
uint32_t SNIRemoveProviderWrapper(Conn *c, int32_t provider) { return SUCCESS; }
uint32_t SNISetInfoWrapper(Conn *c, int32_t queryType, uint32_t *info) { return SUCCESS; }
uint32_t SNIWaitForSSLHandshakeToCompleteWrapper(Conn *c, int32_t ms, int32_t *protocol) { *protocol = 0; return SUCCESS; }

uint32_t SNIGetInfoWrapper(Conn *c, int32_t queryType, void *info)
{
    switch (queryType)
    {
        case Q_CONN_PROVIDERNUM: *(int32_t *)info = TCP_PROV; break;
        case Q_CONN_CONNID: memcpy(info, c->id, 16); break;
        case Q_CONN_PEERPORT: *(uint16_t *)info = c->port; break;
        case Q_SUPPORTS_SYNC_OVER_ASYNC: *(int32_t *)info = 1; break;
        case Q_SUPPORTS_EXTENDED_PROTECTION: case Q_CHANNEL_PROVIDES_AUTH: *(int32_t *)info = 0; break;
        default: return fail(50, 0, "query not supported");
    }
    return SUCCESS;
}

uint32_t SNIGetPeerAddrStrWrapper(Conn *c, int32_t size, wchar16 *buffer, uint32_t *length)
{
    struct sockaddr_storage sa;
    socklen_t len = sizeof sa;
    char host[NI_MAXHOST] = "";
    if (getpeername(c->fd, (struct sockaddr *)&sa, &len) == 0) getnameinfo((struct sockaddr *)&sa, len, host, sizeof host, NULL, 0, NI_NUMERICHOST);
    uint32_t n = 0;
    for (; host[n] && (int32_t)n < size - 1; n++) buffer[n] = (unsigned char)host[n];
    buffer[n] = 0;
    *length = n;
    return SUCCESS;
}

Packet *SNIPacketAllocateWrapper(void *conn, int32_t ioType) { return calloc(1, sizeof(Packet)); }
void SNIPacketRelease(Packet *p) { if (p) { free(p->data); free(p); } }
void SNIPacketResetWrapper(Conn *c, int32_t ioType, Packet *p, int32_t consumer) { p->len = 0; }

void SNIPacketSetData(Packet *p, const uint8_t *buf, uint32_t n)
{
    if (n > p->cap) { p->data = realloc(p->data, n); p->cap = n; }
    memcpy(p->data, buf, n);
    p->len = n;
}

uint32_t SNIPacketGetDataWrapper(Packet *p, uint8_t *buf, uint32_t size, uint32_t *n)
{
    if (p->len > size) return fail(50, 0, "packet larger than the read buffer");
    memcpy(buf, p->data, p->len);
    *n = p->len;
    return SUCCESS;
}

static uint32_t send_all(Conn *c, Packet *p)
{
    for (uint32_t done = 0; done < p->len;)
    {
        ssize_t k = send(c->fd, p->data + done, p->len - done, MSG_NOSIGNAL);
        if (k <= 0) return fail(2, errno, "write failed");
        done += (uint32_t)k;
    }
    return SUCCESS;
}

static int recv_all(Conn *c, uint8_t *buf, uint32_t n)
{
    for (uint32_t done = 0; done < n;)
    {
        ssize_t k = recv(c->fd, buf + done, n - done, 0);
        if (k <= 0) return k == 0 ? -1 : errno;
        done += (uint32_t)k;
    }
    return 0;
}

/* One read hands over one whole TDS packet (the server keeps to the negotiated packet size). */
static uint32_t read_packet(Conn *c, Packet **out, int32_t timeout)
{
    struct pollfd pf = { c->fd, POLLIN, 0 };
    int ready = poll(&pf, 1, timeout < 0 ? -1 : timeout);
    if (ready == 0) return WAIT_TIMEOUT;
    uint8_t header[8];
    int err = ready < 0 ? errno : recv_all(c, header, 8);
    if (err) return fail(2, err > 0 ? err : 0, "connection closed by the server");
    uint32_t len = ((uint32_t)header[2] << 8) | header[3];
    if (len < 8) return fail(2, 0, "bad TDS packet");
    Packet *p = SNIPacketAllocateWrapper(c, 0);
    p->data = malloc(len);
    p->cap = p->len = len;
    memcpy(p->data, header, 8);
    if ((err = recv_all(c, p->data + 8, len - 8)) != 0) { SNIPacketRelease(p); return fail(2, err > 0 ? err : 0, "connection closed by the server"); }
    *out = p;
    return SUCCESS;
}

uint32_t SNIReadSyncOverAsync(Conn *c, Packet **out, int32_t timeout) { return read_packet(c, out, timeout); }
uint32_t SNIReadAsyncWrapper(Conn *c, Packet **out) { return read_packet(c, out, -1); }
uint32_t SNIWriteSyncOverAsync(Conn *c, Packet *p) { return send_all(c, p); }
uint32_t SNIWriteAsyncWrapper(Conn *c, Packet *p) { return send_all(c, p); }
