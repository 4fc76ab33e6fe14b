#!/usr/bin/env bash
# The one test command: builds the solution, starts the stand-in salon service and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build SpaManagerMobile.sln -nologo -v q
# A fresh service: the seed's days count from the day it starts, and it keeps every change while it runs.
bash stubs/SalonService/start.sh stop
bash stubs/SalonService/start.sh
trap 'bash stubs/SalonService/start.sh stop' EXIT
dotnet test tests/SpaManagerMobile.Tests/SpaManagerMobile.Tests.csproj --no-build -nologo
