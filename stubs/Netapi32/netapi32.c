/*
 * Stand-in for Windows' Netapi32.dll (the local account API), which does not exist here.
 * No Windows account store exists on this machine, so NetUserSetInfo answers
 * NERR_UserNotFound (2221) for every account, as Windows does for an unknown user.
 * The build compiles it with cc into a shared object named Netapi32.dll beside each program.
 */
#include <stdint.h>

#define NERR_UserNotFound 2221

int NetUserSetInfo(const uint16_t *servername, const uint16_t *username, int level, void *buf, int error)
{
    return NERR_UserNotFound;
}
