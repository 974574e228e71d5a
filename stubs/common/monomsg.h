/*
 * Stand-in helper (not a real Windows API): lets the native stand-in
 * libraries deliver a Win32-style window message to a Mono WinForms window
 * by calling Mono's own System.Windows.Forms.XplatUI.PostMessage / SendMessage.
 */
#ifndef MONOMSG_H
#define MONOMSG_H

#include <stdint.h>

/* Queue a message for the window; returns nonzero on success. Any thread. */
int stub_post_message(void *hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam);

/* Deliver a message to the window and return its result (0 on failure). */
intptr_t stub_send_message(void *hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam);

#endif
