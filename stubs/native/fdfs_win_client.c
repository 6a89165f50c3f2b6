#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

/* Stand-in for fdfs_win_client.dll, the FastDFS client (Common.Tools FdfsSdk), as a small working
 * replacement. FastDFS is a file server that can't be had: an upload stores a copy of the file in
 * a folder beside the program, <program dir>/FdfsStore/<tracker>/<file id>, and the file id
 * (group1/M00/ and a digest of the file's bytes with its extension) is written into the caller's
 * buffer. The program's paths may use '\', read as '/'. 0 is success, as the callers check; a file
 * that is not there gives -1, one that cannot be stored -2. */
int fdfs_client_init(void) { return 0; }
int fdfs_client_unint(void) { return 0; }

static void slashes(char *path)
{
    for (; *path; path++)
        if (*path == '\\')
            *path = '/';
}

/* Makes every folder of the path up to its last '/'. */
static void make_folders(char *path)
{
    for (char *p = path + 1; *p; p++)
    {
        if (*p == '/')
        {
            *p = '\0';
            mkdir(path, 0755);
            *p = '/';
        }
    }
}

static int store(const char *tracker, const char *local_filename, char *file_id, size_t id_size)
{
    char source[4096], target[4096], id[128];
    snprintf(source, sizeof source, "%s", local_filename);
    slashes(source);
    FILE *in = fopen(source, "rb");
    if (in == NULL)
        return -1;
    unsigned char data[8192];
    uint64_t hash = 14695981039346656037ULL;
    size_t n;
    while ((n = fread(data, 1, sizeof data, in)) > 0)
        for (size_t i = 0; i < n; i++)
            hash = (hash ^ data[i]) * 1099511628211ULL;
    const char *name = strrchr(source, '/');
    const char *ext = strrchr(name ? name : source, '.');
    snprintf(id, sizeof id, "group1/M00/%02X/%02X/%016llx%s", (unsigned)(hash >> 56), (unsigned)(hash >> 48 & 0xff),
             (unsigned long long)hash, ext ? ext : "");

    Dl_info self;
    dladdr((void *)store, &self);
    const char *dir_end = strrchr(self.dli_fname, '/');
    snprintf(target, sizeof target, "%.*s/FdfsStore/%s/%s", dir_end ? (int)(dir_end - self.dli_fname) : 1,
             dir_end ? self.dli_fname : ".", tracker, id);
    make_folders(target);
    FILE *out = fopen(target, "wb");
    int ok = out != NULL;
    rewind(in);
    while (ok && (n = fread(data, 1, sizeof data, in)) > 0)
        ok = fwrite(data, 1, n, out) == n;
    fclose(in);
    if (out != NULL && fclose(out) != 0)
        ok = 0;
    if (!ok)
        return -2;
    if (file_id != NULL)
        snprintf(file_id, id_size, "%s", id);
    return 0;
}

/* file_id: the caller's buffer of 128 bytes. The file type flag is not used. */
int fdfs_upload_file(const char *tracker_ip, int tracker_port, const char *local_filename, char *file_id, int type)
{
    return store(tracker_ip, local_filename, file_id, 128);
}

/* The upload to the central store, which keeps no id for the caller. */
int fdfs_upload_file_1(const char *server_ip, int server_port, const char *local_filename)
{
    return store(server_ip, local_filename, NULL, 0);
}
