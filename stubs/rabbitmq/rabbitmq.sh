#!/usr/bin/env bash
# Stand-in for the store's queue server: starts Debian's rabbitmq-server as a local broker for
# the billing queues (ZalteVex.Faturamento, ZalteVex.Integracao) on 127.0.0.1:5672, user guest/guest, run as user rabbitmq with its
# own data, log and feature-flags files under a work folder.
#   rabbitmq.sh start [WORKDIR]   (default /tmp/zaltevex-rabbitmq)
#   rabbitmq.sh stop  [WORKDIR]
set -eo pipefail
dir=${2:-/tmp/zaltevex-rabbitmq}
export HOME=/var/lib/rabbitmq RABBITMQ_NODENAME=zaltevex@localhost \
  RABBITMQ_NODE_IP_ADDRESS=127.0.0.1 RABBITMQ_NODE_PORT=5672 RABBITMQ_DIST_PORT=25672 \
  RABBITMQ_MNESIA_BASE=$dir/mnesia RABBITMQ_LOG_BASE=$dir/log RABBITMQ_PID_FILE=$dir/rabbitmq.pid \
  RABBITMQ_FEATURE_FLAGS_FILE=$dir/feature_flags RABBITMQ_ENABLED_PLUGINS_FILE=$dir/enabled_plugins \
  RABBITMQ_CONFIG_FILE=$dir/rabbitmq
como() { if [ "$(id -u)" = 0 ]; then runuser -p -u rabbitmq -- "$@"; else "$@"; fi; }
case "$1" in
  start)
    mkdir -p "$dir/mnesia" "$dir/log"
    touch "$dir/enabled_plugins" "$dir/rabbitmq.conf"
    [ "$(id -u)" = 0 ] && chown -R rabbitmq:rabbitmq "$dir"
    como rabbitmq-server -detached
    como rabbitmqctl wait -t 60 "$dir/rabbitmq.pid" >/dev/null ;;
  stop)
    como rabbitmqctl stop "$dir/rabbitmq.pid" >/dev/null 2>&1 || true
    como epmd -kill >/dev/null 2>&1 || true ;;
  *) echo "uso: $0 start|stop [diretorio]" >&2; exit 2 ;;
esac
