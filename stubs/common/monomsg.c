/*
 * Stand-in helper (not a real Windows API), shared by the native stand-ins:
 * delivers a window message to a Mono WinForms window by calling Mono's
 * internal static methods System.Windows.Forms.XplatUI.PostMessage and
 * XplatUI.SendMessage through the Mono embedding API. The embedding
 * functions are looked up in the running process with dlsym, so no Mono
 * headers or libraries are needed at build time.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stddef.h>
#include <string.h>
#include "monomsg.h"

typedef void *(*get_root_domain_fn)(void);
typedef void *(*domain_get_fn)(void);
typedef void *(*thread_attach_fn)(void *domain);
typedef void (*thread_detach_fn)(void *thread);
typedef void *(*assembly_name_new_fn)(const char *name);
typedef void *(*assembly_loaded_fn)(void *aname);
typedef void *(*assembly_get_image_fn)(void *assembly);
typedef void *(*class_from_name_fn)(void *image, const char *name_space, const char *name);
typedef void *(*class_get_method_from_name_fn)(void *klass, const char *name, int param_count);
typedef void *(*runtime_invoke_fn)(void *method, void *obj, void **params, void **exc);
typedef void *(*object_unbox_fn)(void *obj);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int have_functions;
static int have_methods;
static get_root_domain_fn p_get_root_domain;
static domain_get_fn p_domain_get;
static thread_attach_fn p_thread_attach;
static thread_detach_fn p_thread_detach;
static assembly_name_new_fn p_assembly_name_new;
static assembly_loaded_fn p_assembly_loaded;
static assembly_get_image_fn p_assembly_get_image;
static class_from_name_fn p_class_from_name;
static class_get_method_from_name_fn p_get_method;
static runtime_invoke_fn p_runtime_invoke;
static object_unbox_fn p_object_unbox;
static void *post_method;
static void *send_method;

/* Look up the embedding functions once. Returns 1 if Mono is there. */
static int find_functions(void)
{
    pthread_mutex_lock(&lock);
    if (!have_functions) {
        p_get_root_domain = (get_root_domain_fn)dlsym(RTLD_DEFAULT, "mono_get_root_domain");
        p_domain_get = (domain_get_fn)dlsym(RTLD_DEFAULT, "mono_domain_get");
        p_thread_attach = (thread_attach_fn)dlsym(RTLD_DEFAULT, "mono_thread_attach");
        p_thread_detach = (thread_detach_fn)dlsym(RTLD_DEFAULT, "mono_thread_detach");
        p_assembly_name_new = (assembly_name_new_fn)dlsym(RTLD_DEFAULT, "mono_assembly_name_new");
        p_assembly_loaded = (assembly_loaded_fn)dlsym(RTLD_DEFAULT, "mono_assembly_loaded");
        p_assembly_get_image = (assembly_get_image_fn)dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
        p_class_from_name = (class_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_from_name");
        p_get_method = (class_get_method_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
        p_runtime_invoke = (runtime_invoke_fn)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
        p_object_unbox = (object_unbox_fn)dlsym(RTLD_DEFAULT, "mono_object_unbox");
        have_functions = p_get_root_domain && p_domain_get && p_thread_attach && p_thread_detach
            && p_assembly_name_new && p_assembly_loaded && p_assembly_get_image
            && p_class_from_name && p_get_method && p_runtime_invoke && p_object_unbox;
    }
    pthread_mutex_unlock(&lock);
    return have_functions;
}

/* Find the two XplatUI methods once. The calling thread must be attached.
   A failed attempt is retried on the next call (the WinForms assembly may
   simply not be loaded yet). */
static int find_methods(void)
{
    void *aname, *assembly, *image, *klass;

    pthread_mutex_lock(&lock);
    if (!have_methods) {
        aname = p_assembly_name_new("System.Windows.Forms, Version=4.0.0.0, Culture=neutral, "
                                    "PublicKeyToken=b77a5c561934e089");
        assembly = aname ? p_assembly_loaded(aname) : NULL;
        image = assembly ? p_assembly_get_image(assembly) : NULL;
        klass = image ? p_class_from_name(image, "System.Windows.Forms", "XplatUI") : NULL;
        if (klass) {
            /* (IntPtr hWnd, Msg message, IntPtr wParam, IntPtr lParam); the
               other overloads take one MSG / Message by reference. */
            post_method = p_get_method(klass, "PostMessage", 4);
            send_method = p_get_method(klass, "SendMessage", 4);
            have_methods = post_method && send_method;
        }
    }
    pthread_mutex_unlock(&lock);
    return have_methods;
}

/* Call XplatUI.PostMessage (send = 0) or SendMessage (send = 1); returns 1 if
   it ran, with the unboxed result copied to out (size bytes). */
static int invoke(int send, void *hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam,
                  void *out, size_t size)
{
    void *args[4];
    void *exc = NULL;
    void *result = NULL;
    void *attached = NULL;
    void *domain;
    int msg_value = (int)msg;   /* Msg is an int enum */

    if (!find_functions())
        return 0;
    /* A plain native thread is attached for the call and detached after it:
       left attached, Mono would wait for it at exit like a foreground thread. */
    if (!p_domain_get()) {
        domain = p_get_root_domain();
        if (!domain)
            return 0;
        attached = p_thread_attach(domain);
    }
    if (find_methods()) {
        args[0] = &hwnd;
        args[1] = &msg_value;
        args[2] = &wparam;
        args[3] = &lparam;
        result = p_runtime_invoke(send ? send_method : post_method, NULL, args, &exc);
        if (exc)
            result = NULL;
        if (result)
            memcpy(out, p_object_unbox(result), size);
    }
    if (attached)
        p_thread_detach(attached);
    return result != NULL;
}

int stub_post_message(void *hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam)
{
    unsigned char ok = 0;   /* System.Boolean: one byte */

    invoke(0, hwnd, msg, wparam, lparam, &ok, sizeof ok);
    return ok != 0;
}

intptr_t stub_send_message(void *hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam)
{
    intptr_t value = 0;

    invoke(1, hwnd, msg, wparam, lparam, &value, sizeof value);
    return value;
}
