#!/usr/bin/env bash
# bash run.sh start: installs what is missing, builds, starts MariaDB and the site, prints the page's URL.
# bash run.sh test: the same, then runs the tests against the running site.
set -e
cd "$(dirname "$0")"
site=$PWD/src
url=http://127.0.0.1:8080/settingKDSSaleModeProperty.aspx

if ! dpkg -s mono-fastcgi-server4 mono-mcs nginx mariadb-server > /dev/null 2>&1; then
    apt-get update
    apt-get install -y mono-fastcgi-server4 mono-mcs nginx mariadb-server
fi

dotnet build lib

# MySql.Data cannot open a connection while MariaDB lists collations whose id is NULL.
printf '[mariadbd]\nold-mode=UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS\n' > /etc/mysql/mariadb.conf.d/60-kds.cnf
service mariadb status > /dev/null || service mariadb start

if ! mysql -e 'USE kds' 2> /dev/null; then
    mysql -e "CREATE DATABASE kds CHARACTER SET utf8mb4; CREATE USER IF NOT EXISTS kds@localhost IDENTIFIED BY 'kds'; GRANT ALL ON kds.* TO kds@localhost;"
    mysql kds < db/schema.sql
    mysql kds < db/sample.sql
fi

pkill -f fastcgi-mono-server4 || true
pkill -f /tmp/kds-nginx.conf || true
nohup fastcgi-mono-server4 /applications=/:$site/ /socket=tcp:127.0.0.1:9000 > /tmp/kds-fastcgi.log 2>&1 &
cat > /tmp/kds-nginx.conf <<NGINX
pid /tmp/kds-nginx.pid;
error_log /tmp/kds-nginx.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $site;
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
NGINX
nginx -c /tmp/kds-nginx.conf
# The first request compiles the page.
for i in $(seq 60); do curl -sf -o /dev/null $url && break; sleep 1; done

if [ "$1" = test ]; then
    status=0
    dotnet test tests || status=$?
    # The tests seed their own rows; the sample is put back for the site.
    mysql kds < db/sample.sql
    exit $status
fi
echo "Open $url"
