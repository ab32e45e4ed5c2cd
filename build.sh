#!/usr/bin/env bash
# One entry for building, testing and starting the programs.
#   bash build.sh test   restore + build Enterprise.sln, run the tests under Mono, print "N passed, N failed"
#   bash build.sh build  restore + build Enterprise.sln only
#   bash build.sh local  build, then start the local device service (034) in the foreground
#   bash build.sh wcf [stop]  build, then start the WCF service site (013/014) on http://127.0.0.1:8090/
#   bash build.sh web [stop]  build, then start the web app (025) on http://127.0.0.1:8080/
set -o pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
CONF=${CONF:-Debug}
export MONO_IOMAP=all
NUGET=${NUGET_PACKAGES:-$HOME/.nuget/packages}

build() {
  dotnet build Enterprise.sln -c "$CONF" -nologo -v:q -clp:ErrorsOnly -m || { echo "build failed"; exit 1; }
}

run_tests() {
  local dll="$ROOT/tests/Enterprise.Tests/bin/$CONF/net48/Enterprise.Tests.dll"
  local out
  out=$(mono "$NUGET/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" "$dll" -noshadow -parallel none "$@" 2>&1)
  local rc=$?
  echo "$out"
  local total failed errors
  total=$(echo "$out" | grep -oE 'Total: [0-9]+' | tail -1 | grep -oE '[0-9]+')
  failed=$(echo "$out" | grep -oE 'Failed: [0-9]+' | tail -1 | grep -oE '[0-9]+')
  errors=$(echo "$out" | grep -oE 'Errors: [0-9]+' | tail -1 | grep -oE '[0-9]+')
  skipped=$(echo "$out" | grep -oE 'Skipped: [0-9]+' | tail -1 | grep -oE '[0-9]+')
  total=${total:-0}; failed=$(( ${failed:-0} + ${errors:-0} )); skipped=${skipped:-0}
  echo "$(( total - failed - skipped )) passed, $failed failed"
  [ "$rc" -eq 0 ] && [ "$total" -gt 0 ] && [ "$failed" -eq 0 ]
}

case "${1:-test}" in
  build) build ;;
  test) build; shift; run_tests "$@" ;;
  local) build; bash LocalService.Service/start.sh "$ROOT/LocalService.Service/bin/$CONF/net48" ;;
  wcf) shift; [ "${1:-start}" = stop ] || build; bash MireLio.Hosting/site/start.sh "${1:-start}" ;;
  web) shift; [ "${1:-start}" = stop ] || build; BIN="$ROOT/PelmeRa.Web/bin/$CONF/net48" bash PelmeRa.Web/site/start.sh "${1:-start}" ;;
  *) echo "usage: bash build.sh test|build|local|wcf [stop]|web [stop]"; exit 2 ;;
esac
