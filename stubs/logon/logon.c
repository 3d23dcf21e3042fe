/*
 * Stand-in for Windows sign-in (advapi32 LogonUser, kernel32 CloseHandle), which TallaVel calls
 * through DllImport to impersonate the Virtual Server account. Linux has no Windows logon: a local
 * account name is accepted and its uid is handed back as the token (Mono's WindowsIdentity takes a
 * uid as token); an unknown name fails with ERROR_LOGON_FAILURE. The password is not checked.
 * Built by the start and test scripts as libadvapi32.so and libkernel32.so.
 */
#include <errno.h>
#include <pwd.h>
#include <stddef.h>
#include <stdint.h>

#define ERROR_LOGON_FAILURE 1326

int LogonUser(const char *principal, const char *authority, const char *password,
	unsigned int logonType, unsigned int logonProvider, intptr_t *token)
{
	struct passwd *account = principal ? getpwnam(principal) : NULL;

	if (account == NULL) {
		*token = 0;
		errno = ERROR_LOGON_FAILURE;
		return 0;
	}

	*token = (intptr_t) account->pw_uid;
	return 1;
}

int CloseHandle(intptr_t handle)
{
	return 1;
}
