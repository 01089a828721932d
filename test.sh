#!/usr/bin/env bash
# Builds every project and runs all tests under Mono, with the stand-in servers they use.
set -eo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build ZalteVex.sln -nologo -v q -clp:ErrorsOnly
# RabbitMQ broker for the billing queues (ZalteVex.Faturamento, ZalteVex.Integracao) on 127.0.0.1:5672, and the Oracle stand-ins
# (stubs/oracle, fresh data each run): the central ERP database at 127.0.0.1:1521 (user ZALTEVEX,
# password zaltevex, and a store server's, user LOJA, password LOJA) and checkouts' at 127.0.0.2:1521 and
# 127.0.0.3:1521 (user CAIXA, password CAIXA). All stopped at exit.
rmq=$(mktemp -d)
export ORACLE_STANDIN_DIR=$(mktemp -d)
trap 'stubs/rabbitmq/rabbitmq.sh stop "$rmq"; rm -rf "$rmq"
  stubs/oracle/oracle.sh stop 127.0.0.1; stubs/oracle/oracle.sh stop 127.0.0.2; stubs/oracle/oracle.sh stop 127.0.0.3; rm -rf "$ORACLE_STANDIN_DIR"' EXIT
stubs/rabbitmq/rabbitmq.sh start "$rmq"
stubs/oracle/oracle.sh start 127.0.0.1 ZALTEVEX zaltevex
stubs/oracle/oracle.sh start 127.0.0.1 LOJA LOJA
stubs/oracle/oracle.sh start 127.0.0.2 CAIXA CAIXA
stubs/oracle/oracle.sh start 127.0.0.3 CAIXA CAIXA
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
# Under a virtual X display: the window tests (ZalteVex.GerenciadorDownload) open forms.
xvfb-run -a mono "$runner" tests/ZalteVex.Tests/bin/ZalteVex.Tests.dll -noshadow -parallel none | tee tests/ZalteVex.Tests/bin/resultado.txt
rc=$?
set -e
# Closing line "N passed, N failed" from the runner's summary.
grep -aE 'Total: [0-9]+' tests/ZalteVex.Tests/bin/resultado.txt | tail -1 |
  sed -E 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/' |
  awk '{ printf "%d passed, %d failed\n", $1-$2-$3-$4, $2+$3 }'
exit $rc
