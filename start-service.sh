#!/usr/bin/env bash
# Starts TrackIS Service here: the SQL Server stand-in on 127.0.0.1 (database file data/TrackIS.sqlite,
# created from 010_TrackISDataModel/TrackIS.sql when new), writes TrackIS.Service.Config.xml pointing at it
# where there is none and sets the ports of this run in it (SQL, service, MiroNor, PLC), then runs the service (Kestrel on
# DefaultServiceIP:DefaultServiceCommandPort).
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
sqlport=${TRACKIS_SQL_PORT:-14330}
dotnet build "$root/TrackIS.sln" -nologo -v q
out="$root/013_TrackISService/bin/Debug/net10.0"
mkdir -p "$root/data"
dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "$sqlport" "$root/data/TrackIS.sqlite" "$root/010_TrackISDataModel/TrackIS.sql" > "$root/data/sqlserver.log" 2>&1 &
sqlpid=$!
trap 'kill $sqlpid 2>/dev/null' EXIT
for _ in $(seq 1 100); do grep -q listening "$root/data/sqlserver.log" && break; sleep 0.2; done
mironor=$("$root/stubs/MiroNor/mironor.sh" start "$root/data/mironor" "${TRACKIS_MIRONOR_PORT:-54330}")
trap 'kill $sqlpid 2>/dev/null; "$root/stubs/MiroNor/mironor.sh" stop "$root/data/mironor"' EXIT
config="$out/TrackIS.Service.Config.xml"
if [ ! -f "$config" ]; then
  cat > "$config" <<XML
<?xml version="1.0" encoding="utf-8"?>
<Settings>
  <SQLConnectionString>Server=127.0.0.1,$sqlport;Database=TrackIS;User ID=sa;Password=TrackIS;Encrypt=False</SQLConnectionString>
  <DefaultServiceIP>127.0.0.1</DefaultServiceIP>
  <DefaultServiceCommandPort>${TRACKIS_PORT:-8090}</DefaultServiceCommandPort>
  <AutomaticProcessStart>false</AutomaticProcessStart>
  <LogClientMessages>true</LogClientMessages>
  <RunInProduction>false</RunInProduction>
  <TPVKTLSettings>
    <miroNorConnectionString>$mironor</miroNorConnectionString>
    <RobotPLCIP>127.0.0.1:${TRACKIS_PLC_PORT:-102}</RobotPLCIP>
  </TPVKTLSettings>
  <SAPSettings><sapUsername>trackis</sapUsername><sapPassword>trackis</sapPassword></SAPSettings>
  <SwaggerSettings />
</Settings>
XML
fi
sed -i -e "s|Server=127\.0\.0\.1,[0-9]*;|Server=127.0.0.1,$sqlport;|" \
  -e "s|<DefaultServiceCommandPort>[0-9]*<|<DefaultServiceCommandPort>${TRACKIS_PORT:-8090}<|" \
  -e "s|<miroNorConnectionString>.*</|<miroNorConnectionString>$mironor</|" \
  -e "s|<RobotPLCIP>127\.0\.0\.1:[0-9]*<|<RobotPLCIP>127.0.0.1:${TRACKIS_PLC_PORT:-102}<|" "$config"
cd "$out"
dotnet TrackIS.Service.dll "$@"
