dotnet build || exit 1
(sleep 8; echo; echo) | dotnet run --no-build -- test | grep -z 'Price: .*Prices deleted'
