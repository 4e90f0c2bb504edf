#!/usr/bin/env bash
# Stand-in for the ERP's company database server: a PostgreSQL cluster in a folder of its own on
# 127.0.0.1:54329, holding the company database SBODemo_US_182 with the ERP's tables (erp.sql), the
# warehouse product's tables and views (src/Fensanix.Sbo.Logex.Data/Scripts) and demo data.
# Programs reach it through FENSANIX_DB_SERVER=127.0.0.1:54329 (COMPANYDB_DIR and COMPANYDB_PORT
# place a second cluster elsewhere).
#   companydb.sh start        create the cluster if needed, start it, create the company if missing
#   companydb.sh reset        drop the company and create it again with the demo data
#   companydb.sh after-setup  demo data that needs the setup tool's user fields
#   companydb.sh stop | psql
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
dir=${COMPANYDB_DIR:-/var/tmp/fensanix-companydb}
port=${COMPANYDB_PORT:-54329}
db=SBODemo_US_182
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
export PGPASSWORD='<DB_PASSWORD>'

as_postgres() {
    if [ "$(id -u)" = 0 ]; then su postgres -s /bin/bash -c "$*"; else bash -c "$*"; fi
}
admin() { as_postgres "'$bin/psql' -h '$dir' -p $port -d postgres -v ON_ERROR_STOP=1 -qAt -c \"$1\""; }
company() { "$bin/psql" -h 127.0.0.1 -p $port -U sa -d $db -v ON_ERROR_STOP=1 -q "$@"; }

create_company() {
    admin "CREATE DATABASE \\\"$db\\\" OWNER sa"
    for script in "$here/erp.sql" "$root/src/Fensanix.Sbo.Logex.Data/Scripts/Warehouse.sql" "$here/demo.sql"; do
        company -f "$script"
    done
}

case "${1:-start}" in
    start)
        if [ ! -f "$dir/PG_VERSION" ]; then
            mkdir -p "$dir"
            [ "$(id -u)" = 0 ] && chown postgres: "$dir"
            as_postgres "'$bin/initdb' -D '$dir' -U postgres -A trust >/dev/null"
            cat >> "$dir/postgresql.conf" <<CONF
listen_addresses = '127.0.0.1'
port = $port
unix_socket_directories = '$dir'
max_prepared_transactions = 20
CONF
            printf 'local all postgres trust\nhost all all 127.0.0.1/32 scram-sha-256\n' > "$dir/pg_hba.conf"
        fi
        if ! as_postgres "'$bin/pg_ctl' -D '$dir' status >/dev/null"; then
            as_postgres "'$bin/pg_ctl' -D '$dir' -l '$dir/server.log' -w start >/dev/null"
        fi
        if [ -z "$(admin "SELECT 1 FROM pg_roles WHERE rolname = 'sa'")" ]; then
            admin "CREATE ROLE sa LOGIN PASSWORD '$PGPASSWORD'"
        fi
        if [ -z "$(admin "SELECT 1 FROM pg_database WHERE datname = '$db'")" ]; then
            create_company
        fi
        echo "company database $db on 127.0.0.1:$port"
        ;;
    reset)
        admin "DROP DATABASE IF EXISTS \\\"$db\\\" WITH (FORCE)"
        create_company
        ;;
    after-setup)
        company -f "$here/after-setup.sql"
        ;;
    stop)
        as_postgres "'$bin/pg_ctl' -D '$dir' -m fast stop"
        ;;
    psql)
        shift
        company "$@"
        ;;
esac
