/* Stand-in of kernel32's GetPrivateProfileString and WritePrivateProfileString, the two calls of
   IniTool's DllImport, for Mono: a dllmap in HWClientInstall.exe.config maps kernel32.dll to this
   libkernel32.so. Windows' INI behaviour: section and key are found without regard to case, the
   default is answered when either is absent, a new section or key is appended, and the file is
   created when missing; a path may use backslashes, as on Windows. Build: gcc -shared -fPIC -o libkernel32.so kernel32.c */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Opens filePath with its backslashes read as slashes. */
static FILE *open_ini(const char *filePath, const char *mode)
{
    char *path = strdup(filePath), *c;
    FILE *f;
    for (c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    f = fopen(path, mode);
    free(path);
    return f;
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* The section a "[name]" line opens, or NULL for any other line; line is changed. */
static char *section_of(char *line)
{
    char *t = trim(line), *close;
    if (t[0] != '[' || (close = strchr(t, ']')) == NULL)
        return NULL;
    *close = '\0';
    return trim(t + 1);
}

/* The key of a "key=value" line, with *value set, or NULL; line is changed. */
static char *key_of(char *line, char **value)
{
    char *eq = strchr(line, '=');
    if (eq == NULL)
        return NULL;
    *eq = '\0';
    *value = trim(eq + 1);
    return trim(line);
}

int GetPrivateProfileString(const char *section, const char *key, const char *defVal,
                            char *retVal, int size, const char *filePath)
{
    char *line = NULL, *name, *value;
    size_t len = 0;
    int inSection = 0;
    const char *found = defVal ? defVal : "";
    char *copy = NULL;
    FILE *f = open_ini(filePath, "r");
    if (f != NULL)
    {
        while (getline(&line, &len, f) != -1)
        {
            if ((name = section_of(line)) != NULL)
            {
                inSection = strcasecmp(name, section) == 0;
                continue;
            }
            if (inSection && (name = key_of(line, &value)) != NULL && strcasecmp(name, key) == 0)
            {
                found = copy = strdup(value);
                break;
            }
        }
        fclose(f);
    }
    if (size <= 0)
        return 0;
    strncpy(retVal, found, size - 1);
    retVal[size - 1] = '\0';
    free(copy);
    free(line);
    return (int)strlen(retVal);
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *filePath)
{
    char **lines = NULL, *line = NULL, *work, *name, *value;
    size_t count = 0, len = 0, i;
    long sectionEnd = -1, keyAt = -1;
    int inSection = 0;
    FILE *f = open_ini(filePath, "r");
    if (f != NULL)
    {
        while (getline(&line, &len, f) != -1)
        {
            lines = realloc(lines, (count + 1) * sizeof(char *));
            lines[count++] = strdup(line);
        }
        fclose(f);
    }

    /* The first section of that name: where its last line stands, and the key's line in it. */
    for (i = 0; i < count; i++)
    {
        work = strdup(lines[i]);
        if ((name = section_of(work)) != NULL)
        {
            inSection = sectionEnd < 0 && strcasecmp(name, section) == 0;
            if (inSection)
                sectionEnd = (long)i;
        }
        else if (inSection && *trim(strcpy(work, lines[i])) != '\0')
        {
            sectionEnd = (long)i;
            if ((name = key_of(work, &value)) != NULL && strcasecmp(name, key) == 0 && keyAt < 0)
                keyAt = (long)i;
        }
        free(work);
    }

    f = open_ini(filePath, "w");
    if (f != NULL)
    {
        for (i = 0; i < count; i++)
        {
            if ((long)i == keyAt)
                fprintf(f, "%s=%s\r\n", key, val);
            else
                fputs(lines[i], f);
            if ((long)i != keyAt && lines[i][strlen(lines[i]) - 1] != '\n')
                fputs("\r\n", f);
            if ((long)i == sectionEnd && keyAt < 0)
                fprintf(f, "%s=%s\r\n", key, val);
        }
        if (sectionEnd < 0)
            fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, val);
        fclose(f);
    }
    for (i = 0; i < count; i++)
        free(lines[i]);
    free(lines);
    free(line);
    return f != NULL;
}
