#!/usr/bin/env bash
# Builds every project of the repository (Release) and runs every test project.
# Installs the Debian packages the project needs when they are missing (run as root on a new machine).
set -u
cd "$(dirname "$0")"

missing=()
for p in mono-complete xvfb xauth xdotool chromium chromium-driver; do
  dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}" || exit 1
fi

export MONO_IOMAP=all
status=0
passed=0
failed=0

projects=$(find . -name '*.csproj' -not -path '*/bin/*' -not -path '*/obj/*' -not -path './.git/*' | sort)
for p in $projects; do
  echo "== build $p"
  dotnet build "$p" -c Release -nologo -v q || status=1
done

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
results=$(mktemp -d)
for p in $(find ./tests -name '*.csproj' -not -path '*/bin/*' -not -path '*/obj/*' 2>/dev/null | sort); do
  name=$(basename "$p" .csproj)
  dir=$(dirname "$p")
  if grep -q '<TargetFramework>net48</TargetFramework>' "$p"; then
    echo "== test $name (mono, xunit.console)"
    xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      "$dir/bin/Release/net48/$name.dll" -xml "$results/$name.xml" || status=1
    xml="$results/$name.xml"
    if [ -f "$xml" ]; then
      passed=$((passed + $(grep -o '<assembly [^>]*' "$xml" | sed -n 's/.* passed="\([0-9]*\)".*/\1/p' | head -1)))
      failed=$((failed + $(grep -o '<assembly [^>]*' "$xml" | sed -n 's/.* failed="\([0-9]*\)".*/\1/p' | head -1)))
    else
      failed=$((failed + 1))
    fi
  else
    echo "== test $name (dotnet test)"
    dotnet test "$p" -c Release --no-build --logger "trx;LogFileName=$name.trx" --results-directory "$results" || status=1
    trx="$results/$name.trx"
    if [ -f "$trx" ]; then
      passed=$((passed + $(grep -o '<Counters [^>]*' "$trx" | sed -n 's/.* passed="\([0-9]*\)".*/\1/p')))
      failed=$((failed + $(grep -o '<Counters [^>]*' "$trx" | sed -n 's/.* failed="\([0-9]*\)".*/\1/p')))
    else
      failed=$((failed + 1))
    fi
  fi
done
rm -rf "$results"

[ "$failed" -gt 0 ] && status=1
echo "$passed passed, $failed failed"
exit $status
