/*
 * Stand-in for the Win32 calls that ECDevicesUtil imports from kernel32.dll and iphlpapi.dll:
 * GetSystemInfo, GetAdaptersInfo, LocalAlloc and LocalFree. Mono maps both DLL names to this
 * library through the dllmap in CyreZo.exe.config. The answers come from this machine's
 * proc/cpuinfo and sys/class/net under $CYREZO_MACHINE_ROOT (default /).
 *
 * ECDevicesUtil reads the records at the offsets of the 32-bit Windows layout and casts pointers
 * to int, so LocalAlloc hands out zeroed memory below 2 GiB and each adapter record is 640 bytes
 * with a 4-byte Next link and ComboIndex 0.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#ifndef MAP_32BIT
#define MAP_32BIT 0
#endif

#define ERROR_BUFFER_OVERFLOW 111
#define ERROR_NO_DATA 232
#define PROCESSOR_INTEL_PENTIUM 586
#define MIB_IF_TYPE_OTHER 1
#define MIB_IF_TYPE_ETHERNET 6
#define IF_TYPE_IEEE80211 71
#define RECORD_SIZE 640
#define MAX_ADAPTERS 32
/* Kept before each block for LocalFree, and after it for the reads of ECDevicesUtil that run a
   few bytes past the last record. */
#define HEADER_SIZE 16
#define TAIL_SIZE 64

typedef struct
{
    uint32_t oem_id;
    uint32_t page_size;
    void *minimum_application_address;
    void *maximum_application_address;
    uintptr_t active_processor_mask;
    uint32_t number_of_processors;
    uint32_t processor_type;
    uint32_t allocation_granularity;
    uint16_t processor_level;
    uint16_t processor_revision;
} SYSTEM_INFO;

static const char *machine_root(void)
{
    const char *root = getenv("CYREZO_MACHINE_ROOT");
    return (root != NULL && *root != '\0') ? root : "/";
}

static void machine_path(char *path, size_t size, const char *relative)
{
    snprintf(path, size, "%s/%s", machine_root(), relative);
}

/* The first line of sys/class/net/<name>/<file>, without its line end; 0 when missing. */
static int read_net_file(const char *name, const char *file, char *value, size_t size)
{
    char relative[512], path[4096];
    FILE *stream;

    snprintf(relative, sizeof relative, "sys/class/net/%s/%s", name, file);
    machine_path(path, sizeof path, relative);
    stream = fopen(path, "r");
    if (stream == NULL)
        return 0;
    if (fgets(value, (int)size, stream) == NULL)
        value[0] = '\0';
    fclose(stream);
    value[strcspn(value, "\r\n")] = '\0';
    return 1;
}

static int net_entry_exists(const char *name, const char *entry)
{
    char relative[512], path[4096];

    snprintf(relative, sizeof relative, "sys/class/net/%s/%s", name, entry);
    machine_path(path, sizeof path, relative);
    return access(path, F_OK) == 0;
}

static void put_u32(unsigned char *record, int offset, uint32_t value)
{
    memcpy(record + offset, &value, sizeof value);
}

void GetSystemInfo(SYSTEM_INFO *info)
{
    char path[4096], line[512], key[128];
    unsigned int value, family = 0, model = 0, stepping = 0;
    long processors = sysconf(_SC_NPROCESSORS_ONLN);
    FILE *cpuinfo;

    machine_path(path, sizeof path, "proc/cpuinfo");
    cpuinfo = fopen(path, "r");
    if (cpuinfo != NULL)
    {
        /* The first processor's "cpu family", "model" and "stepping" lines. */
        while (fgets(line, sizeof line, cpuinfo) != NULL && line[0] != '\n')
        {
            size_t length;

            if (sscanf(line, "%127[^:]: %u", key, &value) != 2)
                continue;
            for (length = strlen(key); length > 0 && (key[length - 1] == ' ' || key[length - 1] == '\t'); length--)
                key[length - 1] = '\0';
            if (strcmp(key, "cpu family") == 0)
                family = value;
            else if (strcmp(key, "model") == 0)
                model = value;
            else if (strcmp(key, "stepping") == 0)
                stepping = value;
        }
        fclose(cpuinfo);
    }

    memset(info, 0, sizeof *info);
    info->page_size = (uint32_t)sysconf(_SC_PAGESIZE);
    info->minimum_application_address = (void *)0x10000;
    info->maximum_application_address = (void *)0x7FFEFFFF;
    info->number_of_processors = processors > 0 ? (uint32_t)processors : 1;
    info->active_processor_mask = info->number_of_processors >= 32 ? 0xFFFFFFFFu : (1u << info->number_of_processors) - 1;
    info->processor_type = PROCESSOR_INTEL_PENTIUM;
    info->allocation_granularity = 0x10000;
    info->processor_level = family;
    info->processor_revision = (model << 8) | stepping;
}

/* Hardware adapters (those with a device entry) in name order; loopback and virtual interfaces
   have none. */
int GetAdaptersInfo(unsigned char *buffer, int32_t *size)
{
    char path[4096], names[MAX_ADAPTERS][256], value[256];
    struct dirent **entries;
    int count = 0, found, i;

    machine_path(path, sizeof path, "sys/class/net");
    found = scandir(path, &entries, NULL, alphasort);
    for (i = 0; i < found; i++)
    {
        if (entries[i]->d_name[0] != '.' && count < MAX_ADAPTERS && net_entry_exists(entries[i]->d_name, "device"))
            snprintf(names[count++], sizeof names[0], "%s", entries[i]->d_name);
        free(entries[i]);
    }
    if (found >= 0)
        free(entries);

    if (count == 0)
        return ERROR_NO_DATA;
    if (buffer == NULL || *size < count * RECORD_SIZE)
    {
        *size = count * RECORD_SIZE;
        return ERROR_BUFFER_OVERFLOW;
    }

    memset(buffer, 0, (size_t)count * RECORD_SIZE);
    for (i = 0; i < count; i++)
    {
        unsigned char *record = buffer + i * RECORD_SIZE;
        unsigned int octets[8];
        int length = 0, type = MIB_IF_TYPE_OTHER;

        if (i + 1 < count)
            put_u32(record, 0, (uint32_t)(uintptr_t)(record + RECORD_SIZE));
        snprintf((char *)record + 8, 260, "%s", names[i]);
        snprintf((char *)record + 268, 132, "%s", names[i]);

        if (read_net_file(names[i], "address", value, sizeof value))
            length = sscanf(value, "%x:%x:%x:%x:%x:%x:%x:%x", &octets[0], &octets[1], &octets[2], &octets[3],
                            &octets[4], &octets[5], &octets[6], &octets[7]);
        if (length < 0)
            length = 0;
        put_u32(record, 400, (uint32_t)length);
        for (int octet = 0; octet < length; octet++)
            record[404 + octet] = (unsigned char)octets[octet];

        if (read_net_file(names[i], "ifindex", value, sizeof value))
            put_u32(record, 412, (uint32_t)strtoul(value, NULL, 10));

        /* ARPHRD_ETHER (1) is Ethernet, or a wireless card when it has a wireless entry. */
        if (read_net_file(names[i], "type", value, sizeof value) && atoi(value) == 1)
            type = (net_entry_exists(names[i], "wireless") || net_entry_exists(names[i], "phy80211")) ? IF_TYPE_IEEE80211 : MIB_IF_TYPE_ETHERNET;
        put_u32(record, 416, (uint32_t)type);
    }
    return 0;
}

/* Zero-filled, fixed memory below 2 GiB. */
void *LocalAlloc(uint32_t flags, uint32_t bytes)
{
    size_t length = HEADER_SIZE + (size_t)bytes + TAIL_SIZE;
    unsigned char *block = mmap(NULL, length, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);

    if (block == MAP_FAILED)
        return NULL;
    memcpy(block, &length, sizeof length);
    return block + HEADER_SIZE;
}

void *LocalFree(void *memory)
{
    if (memory != NULL)
    {
        unsigned char *block = (unsigned char *)memory - HEADER_SIZE;
        size_t length;

        memcpy(&length, block, sizeof length);
        munmap(block, length);
    }
    return NULL;
}
