#!/bin/sh
# Registers the stand-in stubs/EXCEL.EXE as Excel in Mono's file-backed registry, whose machine
# store is the folder in MONO_REGISTRY_PATH: an Excel.Application class key, and the Path value of
# SOFTWARE\Microsoft\Office\16.0\Excel\InstallRoot naming this folder.
set -e
: "${MONO_REGISTRY_PATH:?set MONO_REGISTRY_PATH to the registry folder}"
stubs=$(cd "$(dirname "$0")" && pwd)
installroot="$MONO_REGISTRY_PATH/LocalMachine/software/microsoft/office/16.0/excel/installroot"
mkdir -p "$MONO_REGISTRY_PATH/ClassesRoot/excel.application" "$installroot"
printf '<values>\n<value name="Path"\ntype="string">%s/</value>\n</values>\n' "$stubs" > "$installroot/values.xml"
