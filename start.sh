#!/usr/bin/env bash
# Builds and starts AllaVo under Mono with the stand-ins of stubs/, which stop when it closes:
# - the central SQL Server on 127.0.0.1,14330, with the sample database EMPRESA (seller 01);
# - the ECN web service, reached through http_proxy on 127.0.0.1:8089, with the sample ready file
#   of ECN seller 0001 and supplier 0002;
# - the serial printer on port COM1: what is printed is appended to impressora.txt.
# The program, its databases and the stand-ins' working data live in src/bin/Debug/net48.
set -u
cd "$(dirname "$0")"
dotnet build AllaVo.sln -nologo -v q -clp:ErrorsOnly || exit 1
repo=$PWD
cd src/bin/Debug/net48

mono "$repo/stubs/SqlServer/bin/Debug/net48/SqlServer.exe" 14330 sqlserver --init EMPRESA "$repo/stubs/SqlServer/sample.sql" &
sqlserver=$!
mono "$repo/stubs/ECN/bin/Debug/net48/ECN.exe" 8089 "$repo/stubs/ECN/dados" ecn &
ecn=$!
impressora=$(sh "$repo/stubs/printer/start" COM1 impressora.txt)
trap 'kill $sqlserver $ecn $impressora 2>/dev/null' EXIT
sleep 1

MONO_IOMAP=all http_proxy=http://127.0.0.1:8089 LD_PRELOAD="$PWD/libptyshim.so" mono AllaVo.exe
