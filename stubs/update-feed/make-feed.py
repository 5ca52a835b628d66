#!/usr/bin/env python3
"""Stand-in for the upstream update server, which is not part of this project.

Publishes a full Velopack package of VERSION for each application type named (default: every
ApplicationType the server knows) into feed/{type}/, and rewrites that folder's feed file to list
every full package in it. Serve the feed with:
    python3 -m http.server 8090 --bind 127.0.0.1 --directory stubs/update-feed/feed
Usage: python3 stubs/update-feed/make-feed.py VERSION [TYPE ...]
"""
import hashlib, json, os, re, sys, zipfile

CHANNEL = {'win32': 'win', 'darwin': 'osx'}.get(sys.platform, 'linux')
version, types = sys.argv[1], sys.argv[2:] or ['PrintTerminal']
for app in types:
    folder = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'feed', app)
    os.makedirs(folder, exist_ok=True)
    with zipfile.ZipFile(os.path.join(folder, f'{app}-{version}-full.nupkg'), 'w') as z:
        z.writestr(f'{app}.nuspec', f'<?xml version="1.0"?><package><metadata><id>{app}</id>'
                   f'<version>{version}</version><title>{app}</title></metadata></package>')
        z.writestr('lib/app/README.txt', f'{app} {version}\n')
    assets = []
    for name in sorted(os.listdir(folder)):
        m = re.fullmatch(re.escape(app) + r'-(.+)-full\.nupkg', name)
        if m:
            data = open(os.path.join(folder, name), 'rb').read()
            assets.append({'PackageId': app, 'Version': m[1], 'Type': 'Full', 'FileName': name,
                           'SHA1': hashlib.sha1(data).hexdigest().upper(),
                           'SHA256': hashlib.sha256(data).hexdigest().upper(), 'Size': len(data)})
    with open(os.path.join(folder, f'releases.{CHANNEL}.json'), 'w') as f:
        json.dump({'Assets': assets}, f, indent=1)
    print(f'{folder}: {", ".join(a["Version"] for a in assets)}')
