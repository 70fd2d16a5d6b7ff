#!/bin/sh
# Stand-in for GroupByLegs.bat, stage 3 of preprocessforpmpnl, which is not part of this program.
# Started in 3.GroupByLegs: a trader folder <leg1>_<leg2>... of Configuration/Traders goes into
# Output_GroupedByLeg1/<leg1>, Output_GroupedByLeg2/<leg2> and Output_GroupedByBothLegs/<leg1>_<leg2>,
# each an AggregatedPnlSeries.csv summing by date the series of its group.
for trader in Configuration/Traders/*/; do
    [ -d "$trader" ] || continue
    name=$(basename "$trader")
    leg1=${name%%_*}
    rest=${name#*_}
    leg2=${rest%%_*}
    for group in "Output_GroupedByLeg1/$leg1" "Output_GroupedByLeg2/$leg2" "Output_GroupedByBothLegs/${leg1}_$leg2"; do
        mkdir -p "$group"
        cat "$trader/AggregatedPnlSeries.csv" >> "$group/series.tmp"
    done
done
for series in Output_GroupedBy*/*/series.tmp; do
    [ -f "$series" ] || continue
    awk -F, 'NF { sum[$1] += $2 } END { for (date in sum) printf "%s,%.15g\n", date, sum[date] }' "$series" \
        | sort -t, -k1,1n > "$(dirname "$series")/AggregatedPnlSeries.csv"
    rm "$series"
done
