#!/usr/bin/env bash
# Stand-in for an Oracle database server (none can run here): one MariaDB (Debian's) in
# sql_mode=ORACLE with lower_case_table_names=1, listening on IP:1521. An Oracle user is its
# schema, so each user gets a database of the same name (upper case), which the
# Oracle.ManagedDataAccess stand-in opens for "User Id".
#
#   oracle.sh start IP USER PASSWORD   starts the server at IP:1521 (if not running) and creates
#                                      USER/PASSWORD with its schema; a new schema gets
#                                      dicionario.sql, then every other *.sql here, sorted
#   oracle.sh stop IP                  stops the server at IP
#
# Data, socket, pid and log go to $ORACLE_STANDIN_DIR/IP (default: $TMPDIR/zaltevex-oracle/IP);
# an existing data folder is reused. The *.sql files are read by the mariadb client into the
# user's schema: wrap procedure/package bodies in "DELIMITER $$ ... $$" / "DELIMITER ;".
set -eo pipefail

aqui=$(cd "$(dirname "$0")" && pwd)
base=${ORACLE_STANDIN_DIR:-${TMPDIR:-/tmp}/zaltevex-oracle}

uso() { echo "uso: $0 start IP USUARIO SENHA | stop IP" >&2; exit 2; }

[ $# -ge 2 ] || uso
acao=$1 ip=$2
pasta=$base/$ip
soquete=$pasta/mysqld.sock
cliente=(mariadb --no-defaults --protocol=socket --socket="$soquete" -uroot)

rodando() { [ -S "$soquete" ] && mariadb-admin --no-defaults --socket="$soquete" -uroot ping >/dev/null 2>&1; }

iniciar_servidor() {
  mkdir -p "$pasta"
  cat >"$pasta/my.cnf" <<CNF
[mysqld]
datadir=$pasta/dados
socket=$soquete
pid-file=$pasta/mysqld.pid
log-error=$pasta/erro.log
bind-address=$ip
port=1521
sql_mode=ORACLE
lower_case_table_names=1
skip-name-resolve
performance_schema=OFF
innodb_buffer_pool_size=32M
character-set-server=utf8mb4
collation-server=utf8mb4_general_ci
CNF
  # MariaDB refuses to run as root unless told to.
  [ "$(id -u)" = 0 ] && echo "user=root" >>"$pasta/my.cnf"
  if [ ! -d "$pasta/dados/mysql" ]; then
    mariadb-install-db --defaults-file="$pasta/my.cnf" --auth-root-authentication-method=normal \
      --skip-test-db >"$pasta/instalacao.log" 2>&1 || { cat "$pasta/instalacao.log" >&2; exit 1; }
  fi
  setsid mariadbd --defaults-file="$pasta/my.cnf" </dev/null >/dev/null 2>&1 &
  for _ in $(seq 1 120); do
    rodando && return 0
    sleep 0.5
  done
  echo "stand-in Oracle em $ip nao subiu; veja $pasta/erro.log" >&2
  tail -20 "$pasta/erro.log" >&2 || true
  exit 1
}

criar_usuario() {
  local usuario=${1^^} senha=$2
  [[ $usuario =~ ^[A-Z][A-Z0-9_$#]*$ ]] || { echo "usuario invalido: $1" >&2; exit 2; }
  local existe
  existe=$("${cliente[@]}" -N -e "SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = '${usuario,,}'")
  senha=${senha//\\/\\\\}
  senha=${senha//\'/\'\'}
  "${cliente[@]}" -e "CREATE DATABASE IF NOT EXISTS \`$usuario\`;
    CREATE USER IF NOT EXISTS '$usuario'@'%' IDENTIFIED BY '$senha';
    ALTER USER '$usuario'@'%' IDENTIFIED BY '$senha';
    GRANT ALL PRIVILEGES ON \`$usuario\`.* TO '$usuario'@'%';
    GRANT PROCESS ON *.* TO '$usuario'@'%';"
  [ "$existe" = 0 ] || return 0
  "${cliente[@]}" "$usuario" <"$aqui/dicionario.sql"
  local arquivo
  while IFS= read -r arquivo; do
    "${cliente[@]}" "$usuario" <"$arquivo" || { echo "falhou ao carregar $arquivo" >&2; exit 1; }
  done < <(find "$aqui" -maxdepth 1 -name '*.sql' ! -name dicionario.sql | LC_ALL=C sort)
}

case $acao in
  start)
    [ $# -eq 4 ] || uso
    rodando || iniciar_servidor
    criar_usuario "$3" "$4"
    ;;
  stop)
    [ $# -eq 2 ] || uso
    if rodando; then
      mariadb-admin --no-defaults --socket="$soquete" -uroot shutdown
    fi
    ;;
  *) uso ;;
esac
