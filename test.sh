#!/usr/bin/env bash
# Builds the solution and runs every test under Mono; ends with the line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The native nesting engine stand-in (stubs/liblcns -> stubs/liblcns/bin/liblcns.so, copied next to the program).
cmake -S stubs/liblcns -B stubs/liblcns/build -DCMAKE_BUILD_TYPE=Release >/dev/null && cmake --build stubs/liblcns/build >/dev/null || exit 1
cmake -S stubs/win32 -B stubs/win32/build -DCMAKE_BUILD_TYPE=Release >/dev/null && cmake --build stubs/win32/build >/dev/null || exit 1
dotnet build CAM.slnx -nologo -v:q -clp:NoSummary || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
out=$(mktemp)
# Where Mono dies natively (libgdiplus, built on pango, finds its heap spoilt as the finalizer thread deletes a font; traced:
# no font is deleted twice, only the main and the finalizer thread touch fonts, and fonts reach the finalizer from Mono's
# own message boxes and tool strips as well as the program's), it stands still in its crash report: it is ended there, and
# a run it ended early runs again.
for try in 1 2; do
  (MONO_DEBUG=no-gdb-backtrace xvfb-run -a timeout -k 30 2400 mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none -verbose 2>&1 | tee "$out") &
  while kill -0 $! 2>/dev/null; do grep -q 'Native Crash Reporting' "$out" && { sleep 10; pkill -9 -f "^mono $runner"; }; sleep 5; done
  grep -q 'Native Crash Reporting' "$out" && ! grep -q '^  Finished: ' "$out" || break
  echo "Mono died before the end of the run: the tests run once more."
done
line=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' "$out" | tail -1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line"); errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line"); skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
# Where Mono died after the run, before the summary: the tests it finished.
if [ -z "$line" ] && grep -q '^  Finished: ' "$out"; then
  total=$(grep -c '\[FINISHED\]' "$out"); failed=$(grep -c '\[FAIL\]' "$out"); errors=0; skipped=$(grep -c '\[SKIP\]' "$out"); line=counted
fi
[ -n "$line" ] || { echo "0 passed, 1 failed"; exit 1; }
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
[ "$((failed + errors))" -eq 0 ]
