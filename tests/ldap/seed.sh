#!/bin/bash
# The directory of the sign-in tests (SignInJobsTests): a Samba Active Directory domain controller for
# galmero.test, its LDAP service only, on the loopback only (389; with it LDAPS 636 and the global catalog
# 3268/3269). The LDAP code of the project is an Active Directory
# client (binds as user@domain, reads objectGUID, sAMAccountName, userPrincipalName, memberOf and the AD
# userAccountControl matching rule), which Samba's AD DC serves as Windows does.
# Seeds OU=GalmeRo with the users alice and bob, the disabled user carol, and the group Operators
# (members alice and carol). Idempotent: provisions and seeds once, then only starts the server.
set -euo pipefail

dir=/var/lib/galmero-ad
conf=$dir/etc/smb.conf
admin_password='Adm1n-Pass!'

if [ ! -f "$dir/seeded" ]; then
    rm -rf "$dir"
    samba-tool domain provision --targetdir="$dir" --realm=GALMERO.TEST --domain=GALMERO \
        --server-role=dc --dns-backend=NONE --adminpass="$admin_password" --host-name=galmerodc \
        --option="netbios name=GALMERODC" --option="interfaces=lo" --option="bind interfaces only=yes" \
        --option="server services=ldap" >"$dir.log" 2>&1
    # Simple binds over plain LDAP, as the project's LDAP settings use them (without SSL).
    sed -i 's/^\[global\]$/&\n\tldap server require strong auth = no/' "$conf"
    tool() { samba-tool "$@" -s "$conf" >/dev/null; }
    tool ou create OU=GalmeRo
    tool user create alice 'Al1ce-Pass!' --userou=OU=GalmeRo --given-name=Alice --surname=Smith
    tool user create bob 'B0b-Pass!' --userou=OU=GalmeRo
    tool user create carol 'Car0l-Pass!' --userou=OU=GalmeRo
    tool user disable carol
    tool group add Operators --groupou=OU=GalmeRo
    tool group addmembers Operators alice,carol
    touch "$dir/seeded"
fi

if ! (exec 3<>/dev/tcp/127.0.0.1/389) 2>/dev/null; then
    samba -s "$conf" -D
    for _ in $(seq 60); do
        (exec 3<>/dev/tcp/127.0.0.1/389) 2>/dev/null && exit 0
        sleep 1
    done
    echo "samba did not open 127.0.0.1:389" >&2
    exit 1
fi
