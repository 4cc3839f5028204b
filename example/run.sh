#!/usr/bin/env bash
# Starts the SQL Server stand-in on a loopback port, runs the example against it, then stops it.
set -euo pipefail
cd "$(dirname "$0")/.."
port="${PORT:-14330}"
dotnet build -v q --nologo Repository.sln >/dev/null
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll src/BLL/database_schema.sql "$port" >/dev/null &
server=$!
trap 'kill $server' EXIT
until (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do kill -0 $server; sleep 0.2; done
CLINIC_DB="Data Source=127.0.0.1,$port;Initial Catalog=clinic_db;User ID=clinic;Password=clinic" dotnet example/bin/Debug/net10.0/Example.dll
