#!/bin/bash
# Stands in for an installed Visual Studio 2010: records DIR as its EnvironmentDirectory in Mono's
# registry (/etc/mono/registry), where CustomInstaller looks for it.
set -euo pipefail
dir="$(cd "${1:?usage: register-vs2010.sh DIR}" && pwd)"
csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\10.0\Setup\VS\", \"EnvironmentDirectory\", @\"$dir\");"
