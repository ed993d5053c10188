#!/usr/bin/env bash
# Makes the stand-in installer template (the vendor's installer package) from the .idt tables here,
# with Debian's msitools and gcab, into the server stand-in's data folder.
set -euo pipefail
cd "$(dirname "$0")"
out=../data/builder-standard/public/1.0.0/Installer.msi
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
printf 'Placeholder for the application the installer template carries.\n' > "$work/MainApplication.exe"
gcab -c -z -n "$work/Product.cab" "$work/MainApplication.exe"
cp ./*.idt "$work/"
cp -r Icon "$work/"
sed -i "s/{size}/$(stat -c %s "$work/MainApplication.exe")/" "$work/File.idt"
mkdir -p "$(dirname "$out")"
rm -f "$out"
cd "$work"
msibuild template.msi -s "Installer template" "EvbeRex" "Intel;1033" "{6D1E0B3A-2F4C-4A7E-9C58-1B3D5F7A9E20}"
for table in Property Upgrade Directory Component File Feature FeatureComponents Media Shortcut Registry Icon Dialog Control; do
  msibuild template.msi -i "$table.idt"
done
msibuild template.msi -a Product.cab Product.cab
cd - > /dev/null
cp "$work/template.msi" "$out"
