#!/usr/bin/env bash
# Stand-in for the GNSS receiver: a pseudo-terminal pair made by socat. The app opens PORT as its
# serial port (with libptyserial.so preloaded under Mono); this script plays the sentence file into
# the other end, one line every 0.2 s and over again, and prints what the app writes to it.
# Usage: receiver.sh [SENTENCE_FILE] [PORT]
set -eu
file=${1:-$(dirname "$0")/sentences.nmea}
port=${2:-/tmp/vallatro-receiver}
socat pty,raw,echo=0,link="$port" pty,raw,echo=0,link="$port.device" &
trap 'kill $(jobs -p)' EXIT
sleep 1
cat "$port.device" &
exec 3>"$port.device"
while true; do
	while IFS= read -r line; do
		printf '%s\r\n' "$line" >&3
		sleep 0.2
	done < "$file"
done
