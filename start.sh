#!/bin/sh
# Starts the payment server stand-in in the background, then the program on this terminal.
cd "$(dirname "$0")"
dotnet build stubs/PaymentServer -v q -nologo >/dev/null && dotnet build example -v q -nologo >/dev/null || exit 1
dotnet stubs/PaymentServer/bin/Debug/net10.0/PaymentServer.dll &
server=$!
dotnet example/bin/Debug/net10.0/Example.dll
kill $server
