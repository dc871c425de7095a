/*
 * Stand-in for wininet.dll's InternetGetConnectedState, which ServiceTool (002,
 * Support/support.cs) calls and which does not exist outside Windows. Not the real library.
 *
 * It answers from this machine's network interfaces (getifaddrs): connected when any interface
 * other than loopback is up and running and has an IPv4 or IPv6 address. Then *flags is
 * INTERNET_CONNECTION_LAN (0x02), else 0. The reserved argument is ignored.
 *
 * Mono finds it as libwininet.so beside the program or on LD_LIBRARY_PATH:
 *     gcc -shared -fPIC -o libwininet.so stubs/wininet/wininet.c
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <stddef.h>
#include <sys/socket.h>

#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *ifa;
    int connected = 0;

    (void)reserved;
    if (getifaddrs(&list) == 0) {
        for (ifa = list; ifa != NULL; ifa = ifa->ifa_next) {
            if (ifa->ifa_addr == NULL || (ifa->ifa_flags & IFF_LOOPBACK))
                continue;
            if ((ifa->ifa_flags & (IFF_UP | IFF_RUNNING)) != (IFF_UP | IFF_RUNNING))
                continue;
            if (ifa->ifa_addr->sa_family == AF_INET || ifa->ifa_addr->sa_family == AF_INET6)
                connected = 1;
        }
        freeifaddrs(list);
    }
    if (flags != NULL)
        *flags = connected ? INTERNET_CONNECTION_LAN : 0;
    return connected;
}
