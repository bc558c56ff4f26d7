/*
 * Reads the chosen lines into an EMDataTable and builds a soil vector with one number per data
 * column. The vector comes from a text file when the box is checked and is otherwise left as
 * zeros. Chi2Fit takes the table buffer, the vector and four window sizes, and fills one Chi2
 * value per point. The Chi2 array goes to its channel through WriteVector. The table's data
 * columns, as they stand after the fit, go to one output channel per input channel through
 * WriteColumns. Each abort below releases the site database first.
 */
using System;
using System.Globalization;
using System.IO;

using GeoEngine.Core.GXNet;

namespace Ixritra.GX.CS.dalnoria
{
    public partial class aetcsoilmetaldiscrim
    {
        // Fit the soil vector to each reading of the chosen lines: the misfit goes to the Chi2 channel,
        // what the soil vector does not explain to the <channel>_discrim channels.
        private unsafe void Execute()
        {
            // The data channels as the list-box selection shows them: each selected channel, or the one array channel
            string[] sChannels = tbDataChannels.Text.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);

            GetSiteDB(sDatabase);
            hVVBefore = CVV.Create(1, 0);
            hVABefore = CVA.Create(1, 0, 1);
            EMDataTable hTable = EMDataTable.Read(hSDB, cmbLinesToProcess.Text.Equals("All lines"), cmbTime.Text, sChannels, bVAChannelSelected, hVVBefore, hVABefore);

            // The soil vector: one number a data column from the soil vector file, else zeros for the default
            double[] rSoilVector = new double[hTable.iColumns];
            if (cbProvideCustomSoilVector.Checked)
            {
                // Numbers may be separated by spaces, tabs, line breaks, commas or semicolons, and
                // empty entries are dropped, so "1.5, 2;3" gives three tokens.
                string[] sNumbers = File.ReadAllText(sSoilVectorTextFile).Split(new char[] { ' ', '\t', '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                // The count must equal iColumns, which is the number of selected channels or the
                // element count of the one array channel.
                if (sNumbers.Length != hTable.iColumns)
                {
                    ReleaseSiteDB(sDatabase);
                    CSYS.Abort("The soil vector file \"" + sSoilVectorTextFile + "\" must hold " + hTable.iColumns + " numbers, one a data column; it holds " + sNumbers.Length + ".");
                }
                for (int i = 0; i < sNumbers.Length; i++)
                {
                    // Each token is checked with isNumeric under the same float style before
                    // Double.Parse. A rejected token aborts with the token quoted.
                    if (!isNumeric(sNumbers[i], NumberStyles.Float))
                    {
                        ReleaseSiteDB(sDatabase);
                        CSYS.Abort("The soil vector file \"" + sSoilVectorTextFile + "\" holds \"" + sNumbers[i] + "\", which is not a number.");
                    }
                    rSoilVector[i] = Double.Parse(sNumbers[i], NumberStyles.Float, CultureInfo.CurrentCulture);
                }
            }

            // Holds one entry per table row, in the table's line-by-line row order, which is the
            // order WriteVector expects.
            double[] rChi2 = new double[hTable.iPoints];
            int[] iColumnList = hTable.iColumnList();
            short iResult;
            fixed (double* pData = hTable.rData)
            fixed (double* pChi2 = rChi2)
            fixed (int* pColumns = iColumnList)
            fixed (double* pSoilVector = rSoilVector)
            {
                // The arguments are the small and large distance windows, then the small and large
                // time windows, with tbTimeWindowSize giving the large one.
                iResult = SoilMetalDiscrimination.Chi2Fit(pData, hTable.iPoints, hTable.iWidth, EMDataTable.X_COL, EMDataTable.Y_COL, EMDataTable.TIME_COL,
                    pChi2, pColumns, pSoilVector, hTable.iColumns,
                    Double.Parse(tbSmallWindowSize.Text, CultureInfo.CurrentCulture), Double.Parse(tbLargeWindowSize.Text, CultureInfo.CurrentCulture),
                    Double.Parse(tbSmallTimeWindowSize.Text, CultureInfo.CurrentCulture), Double.Parse(tbTimeWindowSize.Text, CultureInfo.CurrentCulture));
            }
            if (iResult != 0)
            {
                ReleaseSiteDB(sDatabase);
                CSYS.Abort("The soil-metal discrimination failed (Chi2Fit returned " + iResult + ").");
            }

            // Create the output channels where they are missing
            int iChi2 = hSDB.CreateSymb(sChi2ChannelName, (int)DB_SYMB_TYPE.CHAN, 0, 5);
            int[] iOutChans = new int[sChannels.Length];
            for (int i = 0; i < sChannels.Length; i++)
            {
                // An array-channel output is given the table's column count as its width so that
                // the array written by WriteColumns fits it. Otherwise each output is 1 wide.
                iOutChans[i] = hSDB.CreateSymbEx(sChannels[i] + sOutputChannelsExtension, (int)DB_SYMB_TYPE.CHAN, 0, 5, bVAChannelSelected ? hTable.iColumns : 1);
            }

            hVV = CVV.Create(1, 0);
            hVA = CVA.Create(1, 0, hTable.iColumns);
            pbProgressBar.Value = 0;
            pbProgressBar.Maximum = Math.Max(1, hTable.iLines.Length);
            // WriteVector does not step the progress bar; only WriteColumns does, once per line.
            hTable.WriteVector(hSDB, iChi2, rChi2, hVV);
            hTable.WriteColumns(hSDB, iOutChans, hVV, hVA, pbProgressBar);
            ReleaseSiteDB(sDatabase);
        }
    }
}
