#!/usr/bin/env bash
# Builds the solution; with "test", also runs the tests (net48 under Mono on Linux).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all

# Native stand-ins (stubs/native/*.c) become lib<name>.so beside the test assembly.
mkdir -p tests/bin/Debug
for src in stubs/native/*.c; do
  [ -e "$src" ] || continue
  gcc -shared -fPIC -o "tests/bin/Debug/lib$(basename "$src" .c).so" "$src"
done

if [ "${1:-}" = "test" ]; then
  log=$(mktemp)
  status=0
  dotnet test ServiceTerminal.sln 2>&1 | tee "$log" || status=$?
  # The plain closing line: "tests: N passed, N failed".
  sed -nE 's/.*Failed: +([0-9]+), Passed: +([0-9]+).*/tests: \2 passed, \1 failed/p' "$log" | tail -1
  rm -f "$log"
  exit $status
else
  dotnet build ServiceTerminal.sln
fi
