#!/usr/bin/env bash
# Starts SharePoint Workflow Services: builds if needed, lays a data folder from the seeds unless one exists,
# starts slapd (the Active Directory replacement) and the host on http://127.0.0.1:8080/ in the foreground.
set -e
cd "$(dirname "$0")/.."
PORT=${PORT:-8080}
export SWS_DATA=${SWS_DATA:-$PWD/data}
dotnet build SharePointWorkflowServices.sln -v q -nologo -clp:ErrorsOnly
if [ ! -d "$SWS_DATA" ]; then
	mkdir -p "$SWS_DATA"
	cp -r stubs/SharePoint/seed "$SWS_DATA/sharepoint"
	cp stubs/K2/seed.xml "$SWS_DATA/k2.xml"
fi
(echo > /dev/tcp/127.0.0.1/3890) 2>/dev/null || bash stubs/ldap/start.sh "$SWS_DATA/ldap" 3890
export MONO_IOMAP=all
WEB=http://127.0.0.1:$PORT/sites/demo/_layouts/K2V3/SWS
LIST='{0d7b3a52-2c1e-4b8f-9a6d-5e4f3c2b1a01}'
echo "Configure workflows: $WEB/ConfigureWorkflow.aspx?List=$LIST&Folder=Shared%20Documents"
echo "Start a workflow:    $WEB/ClientEvent.aspx?Process=Document%20Approval&List=$LIST&Folder=Shared%20Documents&File=Shared%20Documents/Proposal.txt"
echo "Work item:           $WEB/ClientEvent.aspx?SN=2_1 (as DEMO\\jdoe)"
echo "File report:         $WEB/WorkflowReport.aspx?List=$LIST&Folder=Shared%20Documents&File=Shared%20Documents/Budget.txt"
echo "Folder report:       $WEB/FolderWorkflowReport.aspx?List=$LIST&Folder=Shared%20Documents"
echo "Administration:      $WEB/SWSAdministration.aspx"
exec mono web/bin/Host.exe "$PORT" web
