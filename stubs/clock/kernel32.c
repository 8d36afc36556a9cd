/*
 * Stand-in for the Windows system clock: kernel32's SetSystemTime, which DrataTec's service calls.
 * Built as libkernel32.so, Mono loads it for "kernel32.dll". It records the UTC time it is asked
 * to set, one line a call, in the file named by CLOCK_STANDIN_LOG (clock-standin.log in the
 * working folder when unset), and changes nothing.
 */
#include <stdio.h>
#include <stdlib.h>

typedef struct {
	unsigned short Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds;
} SYSTEMTIME;

int SetSystemTime(const SYSTEMTIME *time)
{
	const char *path = getenv("CLOCK_STANDIN_LOG");
	FILE *log = fopen(path ? path : "clock-standin.log", "a");

	if (!log)
		return 0;
	fprintf(log, "%04u-%02u-%02u %02u:%02u:%02u\n", time->Year, time->Month, time->Day,
		time->Hour, time->Minute, time->Second);
	fclose(log);
	return 1;
}
