#!/bin/sh
# Stand-in for _StartAll.bat, one scenario's run of the allocation lab, which is not part of this
# program. Started in Test/<scenario>: runs the client stand-in (WinRemoteClient_AlphaCmd.exe,
# found on PATH) for WorkSpace, turning its 0.Input_SourceData/Pnl into its 3.Output_NewPnlSeries.
mkdir -p WorkSpace/_AllocationLabClient
cd WorkSpace/_AllocationLabClient && exec WinRemoteClient_AlphaCmd.exe
