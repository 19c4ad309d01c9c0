/* Stand-in for the native Lua variable parser "Sled-LuaVariableParser.dll" that 084's
 * SledLuaVariableParser calls. It reads a Lua script and lists every use of a global, a local
 * and an upvalue (a local of an enclosing function) with its line and its occurrence on that
 * line (the n-th time the name's text appears in the line, counting from 1).
 * Built as libSled-LuaVariableParser.so; "Kernel32" is mapped to it too, so CloseHandle frees
 * a parser instance. Names are handed back in memory the caller frees. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

typedef struct { char *name; int line, occurence; } Entry;
typedef struct { Entry *items; int count, size; } List;
typedef struct { char name[128]; int depth; int function; } Local;
typedef struct Parser {
    List globals, locals, upvalues;
    Local scope[1024]; int nscope;
    int depth, function, functions[256];   /* block depth, function level, block depth of each function */
} Parser;

static void add(List *list, const char *name, int line, int occurence) {
    if (list->count == list->size) {
        list->size = list->size ? list->size * 2 : 64;
        list->items = realloc(list->items, list->size * sizeof(Entry));
    }
    list->items[list->count].name = strdup(name);
    list->items[list->count].line = line;
    list->items[list->count].occurence = occurence;
    list->count++;
}

static void clear(List *list) {
    for (int i = 0; i < list->count; i++) free(list->items[i].name);
    list->count = 0;
}

static void declare(Parser *p, const char *name) {
    if (p->nscope < 1024) {
        Local *l = &p->scope[p->nscope++];
        snprintf(l->name, sizeof l->name, "%s", name);
        l->depth = p->depth; l->function = p->function;
    }
}

static void open_block(Parser *p) { p->depth++; }

static void close_block(Parser *p) {
    while (p->nscope > 0 && p->scope[p->nscope - 1].depth >= p->depth) p->nscope--;
    if (p->function > 0 && p->functions[p->function] == p->depth) p->function--;
    if (p->depth > 0) p->depth--;
}

static int occurence(const char *line_start, const char *at, const char *name) {
    int n = 1;
    for (const char *s = strstr(line_start, name); s && s < at; s = strstr(s + 1, name)) n++;
    return n;
}

static void use(Parser *p, const char *name, int line, const char *line_start, const char *at) {
    int occ = occurence(line_start, at, name);
    for (int i = p->nscope - 1; i >= 0; i--) {
        if (strcmp(p->scope[i].name, name) == 0) {
            add(p->scope[i].function == p->function ? &p->locals : &p->upvalues, name, line, occ);
            return;
        }
    }
    add(&p->globals, name, line, occ);
}

static int keyword(const char *w) {
    static const char *k[] = { "and", "break", "do", "else", "elseif", "end", "false", "for", "function", "if", "in",
        "local", "nil", "not", "or", "repeat", "return", "then", "true", "until", "while", 0 };
    for (int i = 0; k[i]; i++) if (strcmp(k[i], w) == 0) return 1;
    return 0;
}

/* skips a long bracket [[...]] or [==[...]==] starting at s; returns the end or 0 if none */
static const char *long_bracket(const char *s, int *line) {
    int level = 0; const char *t = s + 1;
    while (*t == '=') { level++; t++; }
    if (*t != '[') return 0;
    for (t++; *t; t++) {
        if (*t == '\n') (*line)++;
        if (*t == ']') {
            const char *u = t + 1; int l = 0;
            while (*u == '=') { l++; u++; }
            if (l == level && *u == ']') return u + 1;
        }
    }
    return t;
}

static void parse_text(Parser *p, const char *text) {
    const char *s = text, *line_start = text;
    int line = 1, declaring = 0, for_names = 0, after_function = 0, in_params = 0;
    char prev = 0, word[128];
    while (*s) {
        if (*s == '\n') { line++; s++; line_start = s; declaring = 0; continue; }
        if (isspace((unsigned char)*s)) { s++; continue; }
        if (s[0] == '-' && s[1] == '-') {
            const char *e = s[2] == '[' ? long_bracket(s + 2, &line) : 0;
            if (e) s = e; else while (*s && *s != '\n') s++;
            continue;
        }
        if (*s == '"' || *s == '\'') {
            char q = *s++;
            while (*s && *s != q && *s != '\n') { if (*s == '\\' && s[1]) s++; s++; }
            if (*s == q) s++;
            prev = 'v'; continue;
        }
        if (*s == '[' && (s[1] == '[' || s[1] == '=')) {
            const char *e = long_bracket(s, &line);
            if (e) { s = e; prev = 'v'; continue; }
        }
        if (isdigit((unsigned char)*s)) {
            while (isalnum((unsigned char)*s) || *s == '.') s++;
            prev = 'v'; continue;
        }
        if (isalpha((unsigned char)*s) || *s == '_') {
            const char *at = s; int n = 0;
            while (isalnum((unsigned char)*s) || *s == '_') { if (n < 127) word[n++] = *s; s++; }
            word[n] = 0;
            if (keyword(word)) {
                if (!strcmp(word, "function")) {
                    after_function = 1;
                } else if (!strcmp(word, "local")) {
                    declaring = 1;
                } else if (!strcmp(word, "for")) {
                    for_names = 1; open_block(p);
                } else if (!strcmp(word, "do")) {
                    if (for_names) for_names = 0; else open_block(p);   /* a for loop opened its block at "for" */
                } else if (!strcmp(word, "then") || !strcmp(word, "repeat")) {
                    open_block(p);
                } else if (!strcmp(word, "else") || !strcmp(word, "elseif")) {
                    close_block(p);
                    if (!strcmp(word, "else")) open_block(p);
                } else if (!strcmp(word, "end") || !strcmp(word, "until")) {
                    close_block(p);
                } else if (!strcmp(word, "in")) {
                    for_names = 2;
                }
                prev = 'k'; continue;
            }
            if (prev == '.' || prev == ':') { prev = 'v'; continue; }   /* a field, not a variable */
            if (after_function == 1 && declaring) {                    /* local function f */
                declare(p, word); use(p, word, line, line_start, at); declaring = 0; after_function = 2;
            } else if (after_function == 1) {
                use(p, word, line, line_start, at); after_function = 2;
            } else if (in_params || declaring || for_names == 1) {
                declare(p, word); use(p, word, line, line_start, at);
            } else {
                use(p, word, line, line_start, at);
            }
            prev = 'v'; continue;
        }
        /* punctuation */
        if (*s == '(' && after_function) {
            open_block(p);
            p->function++; if (p->function < 256) p->functions[p->function] = p->depth;
            in_params = 1; after_function = 0;
        } else if (*s == ')' && in_params) {
            in_params = 0;
        } else if (*s == '=' && s[1] != '=') {
            declaring = 0;
            if (for_names == 1) for_names = 2;
        } else if (*s == ';' || *s == '\n') {
            declaring = 0;
        }
        if (s[0] == '.' && s[1] == '.') { s += 2; prev = 'o'; continue; }
        prev = *s; s++;
    }
}

void *CreateSledVariableParserInstance(void) {
    return calloc(1, sizeof(Parser));
}

int Parse(Parser *p, const char *file) {
    FILE *f = fopen(file, "rb");
    if (!f) return 0;
    fseek(f, 0, SEEK_END); long size = ftell(f); fseek(f, 0, SEEK_SET);
    char *text = malloc(size + 1);
    size_t read = fread(text, 1, size, f);
    fclose(f);
    text[read] = 0;
    clear(&p->globals); clear(&p->locals); clear(&p->upvalues);
    p->nscope = 0; p->depth = 0; p->function = 0;
    parse_text(p, text);
    free(text);
    return 1;
}

#define LIST(Kind, member) \
    int Get##Kind##Count(Parser *p) { return p->member.count; } \
    char *Get##Kind##Name(Parser *p, int i) { return strdup(p->member.items[i].name); } \
    int Get##Kind##Line(Parser *p, int i) { return p->member.items[i].line; } \
    int Get##Kind##Occurence(Parser *p, int i) { return p->member.items[i].occurence; }
LIST(Global, globals)
LIST(Local, locals)
LIST(Upvalue, upvalues)

int CloseHandle(Parser *p) {
    if (!p) return 0;
    clear(&p->globals); clear(&p->locals); clear(&p->upvalues);
    free(p->globals.items); free(p->locals.items); free(p->upvalues.items);
    free(p);
    return 1;
}
