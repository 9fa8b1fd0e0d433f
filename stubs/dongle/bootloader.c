/* Stand-in for BootLoaderDLL.dll, the flashing DLL of the USB CAN dongle (a device), built as
 * libBootLoaderDLL.so. It simulates the dongle and the bus from the files in DONGLE_SIM_DIR
 * (default "stubs/dongle/bus"): "ports" lists the plugged dongles, and a node answers when a
 * canopen_<node>_*.txt or classic_<node>_*.txt file exists. Program_File checks the Intel HEX
 * file and does not store the image. */
#include <dirent.h>
#include <pthread.h>

#include "sim_common.h"

#define CAP_TEXT 50000

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int connected;

static void fail(char *msg, char *subMsg, const char *text, const char *subText)
{
    put_text(msg, CAP_TEXT, text);
    put_text(subMsg, CAP_TEXT, subText);
}

static int node_present(int node)
{
    DIR *dir = opendir(sim_dir());
    struct dirent *e;
    int found = 0;
    if (!dir)
        return 0;
    while (!found && (e = readdir(dir)))
    {
        const char *n = e->d_name;
        if ((strncmp(n, "canopen_", 8) == 0 || strncmp(n, "classic_", 8) == 0) && isdigit((unsigned char)n[8]) &&
            atoi(n + 8) == node)
            found = 1;
    }
    closedir(dir);
    return found;
}

static int hex_byte(const char *s)
{
    int hi = isdigit((unsigned char)s[0]) ? s[0] - '0' : toupper((unsigned char)s[0]) - 'A' + 10;
    int lo = isdigit((unsigned char)s[1]) ? s[1] - '0' : toupper((unsigned char)s[1]) - 'A' + 10;
    return hi * 16 + lo;
}

/* Checks one record; returns NULL when it is valid, else the reason. */
static const char *check_record(const char *line, int *type, int *bytes)
{
    size_t len = strlen(line), i;
    int count, sum = 0;
    if (line[0] != ':')
        return "record does not start with ':'";
    for (i = 1; i < len; i++)
        if (!isxdigit((unsigned char)line[i]))
            return "not a hex digit";
    if (len < 11 || (len - 1) % 2 != 0)
        return "record too short or odd length";
    count = hex_byte(line + 1);
    if (len != (size_t)(11 + 2 * count))
        return "byte count does not match the record length";
    for (i = 1; i < len; i += 2)
        sum += hex_byte(line + i);
    if ((sum & 0xFF) != 0)
        return "checksum error";
    *type = hex_byte(line + 7);
    *bytes = count;
    if (*type > 5)
        return "unknown record type";
    if ((*type == 1 && count != 0) || ((*type == 2 || *type == 4) && count != 2) || ((*type == 3 || *type == 5) && count != 4))
        return "wrong length for the record type";
    return NULL;
}

EXPORT int Flash_Via_CAN_Connect_Dongle(const char *portName, char *CalVersion, char *ErrorMsg, char *subErrorMsg)
{
    int rc = 0;
    char sub[300];
    pthread_mutex_lock(&lock);
    fail(ErrorMsg, subErrorMsg, "", "");
    put_text(CalVersion, CAP_TEXT, "");
    if (port_plugged(portName))
    {
        connected = 1;
        put_text(CalVersion, CAP_TEXT, "SIM-DONGLE 1.0");
    }
    else
    {
        snprintf(sub, sizeof sub, "port %.200s not available", strip_port(portName));
        fail(ErrorMsg, subErrorMsg, "Dongle not found", sub);
        rc = -1;
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int Flash_Via_CAN_AutoBaudRateDetection(unsigned char Second, unsigned char SelectedNode, int HardFlash,
                                               char *FeedBackNodeNumber, char *FeedBackBaudRate, char *ErrorMsg, char *subErrorMsg)
{
    int rc = 0;
    char buf[64];
    (void)Second;
    (void)HardFlash;
    pthread_mutex_lock(&lock);
    fail(ErrorMsg, subErrorMsg, "", "");
    put_text(FeedBackNodeNumber, CAP_TEXT, "");
    put_text(FeedBackBaudRate, CAP_TEXT, "");
    if (!connected)
    {
        fail(ErrorMsg, subErrorMsg, "Dongle not connected", "connect the dongle first");
        rc = -1;
    }
    else if (!node_present(SelectedNode))
    {
        snprintf(buf, sizeof buf, "node %d does not answer", SelectedNode);
        fail(ErrorMsg, subErrorMsg, "Baud rate detection failed", buf);
        rc = -1;
    }
    else
    {
        snprintf(buf, sizeof buf, "%d", SelectedNode);
        put_text(FeedBackNodeNumber, CAP_TEXT, buf);
        put_text(FeedBackBaudRate, CAP_TEXT, "250");
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int Flash_Via_CAN_StayInBootLoadMode(unsigned char SelectedNode, char *BLversion, char *BLID, char *ErrorMsg, char *subErrorMsg)
{
    int rc = 0;
    char buf[64];
    pthread_mutex_lock(&lock);
    fail(ErrorMsg, subErrorMsg, "", "");
    put_text(BLversion, CAP_TEXT, "");
    put_text(BLID, CAP_TEXT, "");
    if (!connected)
    {
        fail(ErrorMsg, subErrorMsg, "Dongle not connected", "connect the dongle first");
        rc = -1;
    }
    else
    {
        snprintf(buf, sizeof buf, "BL-SIM-%d", SelectedNode);
        put_text(BLversion, CAP_TEXT, "1.0");
        put_text(BLID, CAP_TEXT, buf);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int Flash_Via_CAN_Program_File(const char *FilePath, unsigned char SelectedNode, unsigned char CANTYPE,
                                      char *ErrorMsg, char *SubErrorMsg, char *HexInfor)
{
    FILE *f;
    char *line = NULL, sub[400];
    size_t size = 0;
    ssize_t len;
    int n = 0, records = 0, bytes = 0, eof = 0, rc = 0;
    (void)SelectedNode;
    (void)CANTYPE;
    pthread_mutex_lock(&lock);
    fail(ErrorMsg, SubErrorMsg, "", "");
    put_text(HexInfor, CAP_TEXT, "");
    if (!connected)
    {
        fail(ErrorMsg, SubErrorMsg, "Dongle not connected", "connect the dongle first");
        pthread_mutex_unlock(&lock);
        return -1;
    }
    f = fopen(FilePath ? FilePath : "", "r");
    if (!f)
    {
        snprintf(sub, sizeof sub, "%.300s", FilePath ? FilePath : "");
        fail(ErrorMsg, SubErrorMsg, "Cannot open hex file", sub);
        pthread_mutex_unlock(&lock);
        return -1;
    }
    while (rc == 0 && (len = getline(&line, &size, f)) >= 0)
    {
        const char *why;
        int type, count;
        char *p;
        n++;
        p = trim(line);
        if (*p == '\0')
            continue;
        if (eof)
            why = "data after the end-of-file record";
        else
            why = check_record(p, &type, &count);
        if (why)
        {
            snprintf(sub, sizeof sub, "line %d: %s", n, why);
            fail(ErrorMsg, SubErrorMsg, "Invalid hex file", sub);
            rc = -1;
            break;
        }
        records++;
        if (type == 0)
            bytes += count;
        if (type == 1)
            eof = 1;
    }
    free(line);
    fclose(f);
    if (rc == 0 && !eof)
    {
        snprintf(sub, sizeof sub, "line %d: missing end-of-file record", n + 1);
        fail(ErrorMsg, SubErrorMsg, "Invalid hex file", sub);
        rc = -1;
    }
    if (rc == 0)
    {
        snprintf(sub, sizeof sub, "%d records, %d data bytes", records, bytes);
        put_text(HexInfor, CAP_TEXT, sub);
    }
    pthread_mutex_unlock(&lock);
    return rc;
}

EXPORT int Flash_Via_CAN_Disconnect_Dongle(const char *portName, unsigned char closingPCInterface, char *ErrorMsg, char *subErrorMsg)
{
    (void)portName;
    (void)closingPCInterface;
    pthread_mutex_lock(&lock);
    fail(ErrorMsg, subErrorMsg, "", "");
    connected = 0;
    pthread_mutex_unlock(&lock);
    return 0;
}
