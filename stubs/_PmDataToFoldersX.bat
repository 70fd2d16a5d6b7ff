#!/bin/sh
# Stand-in for _PmDataToFoldersX.bat, stage 1 of preprocessforpmpnl, which is not part of this
# program. Started in 1.PmPnlCsvToStrategy: each Input_PmPnl/<strategy>.csv of date,pnl rows
# becomes Output_Pnl/<strategy>/AggregatedPnlSeries.csv.
rm -rf Output_Pnl
for file in Input_PmPnl/*.csv; do
    [ -f "$file" ] || continue
    strategy=$(basename "$file" .csv)
    mkdir -p "Output_Pnl/$strategy"
    cp "$file" "Output_Pnl/$strategy/AggregatedPnlSeries.csv"
done
