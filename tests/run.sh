#!/usr/bin/env bash
# Builds every part, runs the xunit tests under Mono in Xvfb and prints `tests: N passed, N failed`.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build ZalmeRex.slnx -nologo -v q || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/*/tools/net48/xunit.console.exe | tail -n 1)
log=$(mktemp)
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/ZalmeRex.Tests/bin/ZalmeRex.Tests.dll -noappdomain -parallel none 2>&1 | tee "$log"
summary=$(grep -E 'Total: [0-9]+' "$log" | tail -n 1)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
[ -n "$summary" ] || { total=0; errors=1; failed=0; skipped=0; }
failed=$((failed + errors))
echo "tests: $((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
