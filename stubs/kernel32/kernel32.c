/* Stand-in for the one Windows kernel32.dll call that 034's WebSocketController makes after each
 * card operation, SetProcessWorkingSetSize(process, -1, -1) ("trim the working set"): here it
 * hands freed heap memory back to the system with malloc_trim and reports success.
 * Build: gcc -shared -fPIC -o kernel32.dll kernel32.c  (an ELF library under the DLL's name). */
#include <malloc.h>

int SetProcessWorkingSetSize(void *process, long minimumSize, long maximumSize)
{
    malloc_trim(0);
    return 1;
}
