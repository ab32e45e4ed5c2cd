#!/bin/sh
# Logs\DelLog.bat, run by DelLogJob after it has zipped every day log not of today into
# Logs/Back<Level>/<file>.zip: deletes the day logs that now have such a backup. (A shell script
# under the .bat name, so the job's Process.Start runs it under Mono.)
cd "$(dirname "$0")" || exit 1
for level in Error Info Warn Debug; do
  for f in "$level"/*; do
    [ -f "$f" ] && [ -f "Back$level/$(basename "$f").zip" ] && rm -f "$f" && echo "deleted $f"
  done
done
exit 0
