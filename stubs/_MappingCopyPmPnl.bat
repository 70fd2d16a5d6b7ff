#!/bin/sh
# Stand-in for _MappingCopyPmPnl.bat, stage 2 of preprocessforpmpnl, which is not part of this
# program. Started in 2.MappingCopyPmPnl: copies each
# MappingCopyPnlInput/SourcePmPnl/<strategy>/AggregatedPnlSeries.csv to MappingCopyPnlOutput/<strategy>/.
rm -rf MappingCopyPnlOutput
for file in MappingCopyPnlInput/SourcePmPnl/*/AggregatedPnlSeries.csv; do
    [ -f "$file" ] || continue
    strategy=$(basename "$(dirname "$file")")
    mkdir -p "MappingCopyPnlOutput/$strategy"
    cp "$file" "MappingCopyPnlOutput/$strategy/"
done
