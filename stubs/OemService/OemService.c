/*
 * Stand-in for the OEM service library that MyTDR calls (OemService.dll on Windows), for machines
 * without it. It knows one command, "OemTdr" "/GetTdr": it writes the BIOS's TDR setting, which it
 * takes from the environment variable BIOS_TDR (0 to 999), into data as three ASCII digits.
 * Any other command, a missing or bad setting, or a buffer shorter than three bytes fails with -1.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int OemSvcHook(int argc, char **argv, unsigned char *data, int len)
{
    const char *setting;
    char *end;
    long tdr;
    char digits[4];

    if (argc < 3 || strcmp(argv[1], "OemTdr") != 0 || strcmp(argv[2], "/GetTdr") != 0 || data == NULL || len < 3)
        return -1;

    setting = getenv("BIOS_TDR");
    if (setting == NULL || *setting == '\0')
        return -1;
    tdr = strtol(setting, &end, 10);
    if (*end != '\0' || tdr < 0 || tdr > 999)
        return -1;

    snprintf(digits, sizeof(digits), "%03ld", tdr);
    memcpy(data, digits, 3);
    return 0;
}
