/* Stand-in for the native EM63 library (EM63_Library_GPA.dll): background leveling (MeanLevel, MinLevel, ModeLevel) and the soil vector fit (Chi2Fit).
 *
 * The data is numPoints rows of dataWidth doubles. A point's neighbours are the points within largeDistWindow of it
 * (horizontal distance from xCol and yCol) and within largeTimeWindow of it (difference in timeCol), leaving out those
 * within both smallDistWindow and smallTimeWindow of it. A dummy (-1e32) is neither used nor changed.
 * Each function returns 0 on success and non-zero on arguments that it cannot use.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

#define DUMMY (-1.0e32)
#define MAX_BINS 10000000

enum { LEVEL_MEAN, LEVEL_MIN, LEVEL_MODE };

typedef struct {
	const double *data;
	int width, xCol, yCol, timeCol;
	double smallDist, largeDist, smallTime, largeTime;
	int *order;	/* points with a position and a time, sorted by time */
	int count;
} Windows;

static const double *sortData;
static int sortTimeCol, sortWidth;

static int compareTime(const void *a, const void *b)
{
	double ta = sortData[*(const int *)a * sortWidth + sortTimeCol], tb = sortData[*(const int *)b * sortWidth + sortTimeCol];
	return ta < tb ? -1 : ta > tb;
}

static int checkArguments(const double *data, int numPoints, int dataWidth, int xCol, int yCol, int timeCol,
	const int *columnList, int numColumns, double smallDist, double largeDist, double smallTime, double largeTime)
{
	int c;
	if (!data || numPoints < 0 || dataWidth <= 0)
		return 1;
	if (xCol < 0 || xCol >= dataWidth || yCol < 0 || yCol >= dataWidth || timeCol < 0 || timeCol >= dataWidth)
		return 2;
	if (!columnList || numColumns <= 0)
		return 3;
	for (c = 0; c < numColumns; c++)
		if (columnList[c] < 0 || columnList[c] >= dataWidth)
			return 3;
	if (isnan(smallDist) || isnan(largeDist) || isnan(smallTime) || isnan(largeTime))
		return 4;
	return 0;
}

static int openWindows(Windows *w, const double *data, int numPoints, int dataWidth, int xCol, int yCol, int timeCol,
	double smallDist, double largeDist, double smallTime, double largeTime)
{
	int i;
	w->data = data; w->width = dataWidth; w->xCol = xCol; w->yCol = yCol; w->timeCol = timeCol;
	w->smallDist = smallDist; w->largeDist = largeDist; w->smallTime = smallTime; w->largeTime = largeTime;
	w->order = malloc(sizeof(int) * (numPoints > 0 ? numPoints : 1));
	if (!w->order)
		return 0;
	w->count = 0;
	for (i = 0; i < numPoints; i++) {
		const double *row = data + (size_t)i * dataWidth;
		if (row[xCol] != DUMMY && row[yCol] != DUMMY && row[timeCol] != DUMMY)
			w->order[w->count++] = i;
	}
	sortData = data; sortTimeCol = timeCol; sortWidth = dataWidth;
	qsort(w->order, w->count, sizeof(int), compareTime);
	return 1;
}

/* Fills neighbours with the indexes of point i's neighbours; returns how many. */
static int findNeighbours(const Windows *w, int i, int *neighbours)
{
	const double *row = w->data + (size_t)i * w->width;
	double x = row[w->xCol], y = row[w->yCol], t = row[w->timeCol];
	int lo = 0, hi = w->count, k, n = 0;
	if (x == DUMMY || y == DUMMY || t == DUMMY)
		return 0;
	while (lo < hi) {	/* first point at or after t - largeTime */
		int mid = (lo + hi) / 2;
		if (w->data[(size_t)w->order[mid] * w->width + w->timeCol] < t - w->largeTime)
			lo = mid + 1;
		else
			hi = mid;
	}
	for (k = lo; k < w->count; k++) {
		const double *other = w->data + (size_t)w->order[k] * w->width;
		double dt = fabs(other[w->timeCol] - t), dx = other[w->xCol] - x, dy = other[w->yCol] - y, d = sqrt(dx * dx + dy * dy);
		if (other[w->timeCol] - t > w->largeTime)
			break;
		if (d > w->largeDist || dt > w->largeTime)
			continue;
		if (d <= w->smallDist && dt <= w->smallTime)
			continue;
		neighbours[n++] = w->order[k];
	}
	return n;
}

/* The mode of the values: the centre of the highest bin of a histogram of bins binSize wide, smoothed by a triangle triangleSize bins wide. */
static double mode(const double *values, int n, int triangleSize, double binSize, double **histogram, int *histogramSize)
{
	double lo = values[0], hi = values[0], half = triangleSize > 1 ? triangleSize / 2.0 : 0.5, best = -1;
	int i, k, o, bins, bestBin = 0;
	for (i = 1; i < n; i++) {
		if (values[i] < lo) lo = values[i];
		if (values[i] > hi) hi = values[i];
	}
	if ((hi - lo) / binSize >= MAX_BINS)
		return DUMMY;
	bins = (int)floor((hi - lo) / binSize) + 1;
	if (bins > *histogramSize) {
		free(*histogram);
		*histogram = malloc(sizeof(double) * 2 * bins);
		*histogramSize = *histogram ? bins : 0;
		if (!*histogram)
			return DUMMY;
	}
	double *counts = *histogram, *smooth = *histogram + bins;
	memset(counts, 0, sizeof(double) * bins);
	for (i = 0; i < n; i++)
		counts[(int)floor((values[i] - lo) / binSize)] += 1;
	for (k = 0; k < bins; k++) {
		smooth[k] = 0;
		for (o = -(int)ceil(half); o <= (int)ceil(half); o++)
			if (k + o >= 0 && k + o < bins && fabs((double)o) < half)
				smooth[k] += counts[k + o] * (1 - fabs((double)o) / half);
		if (smooth[k] > best) {
			best = smooth[k];
			bestBin = k;
		}
	}
	return lo + (bestBin + 0.5) * binSize;
}

static short level(int method, double *data, int numPoints, int dataWidth, int xCol, int yCol, int timeCol,
	const int *columnList, int numColumns, double smallDist, double largeDist, double smallTime, double largeTime,
	int triangleSize, double binSize)
{
	Windows w;
	int i, c, k, n, *neighbours, histogramSize = 0;
	double *levels, *values, *histogram = NULL;
	short result = checkArguments(data, numPoints, dataWidth, xCol, yCol, timeCol, columnList, numColumns, smallDist, largeDist, smallTime, largeTime);
	if (result)
		return result;
	if (method == LEVEL_MODE && (!(binSize > 0) || triangleSize < 1))
		return 5;
	if (!openWindows(&w, data, numPoints, dataWidth, xCol, yCol, timeCol, smallDist, largeDist, smallTime, largeTime))
		return 9;
	neighbours = malloc(sizeof(int) * (numPoints + 1));
	values = malloc(sizeof(double) * (numPoints + 1));
	levels = malloc(sizeof(double) * ((size_t)numPoints * numColumns + 1));
	if (!neighbours || !values || !levels)
		result = 9;

	/* the levels from the values as they were read */
	for (i = 0; !result && i < numPoints; i++) {
		n = findNeighbours(&w, i, neighbours);
		for (c = 0; c < numColumns; c++) {
			int m = 0;
			for (k = 0; k < n; k++) {
				double v = data[(size_t)neighbours[k] * dataWidth + columnList[c]];
				if (v != DUMMY)
					values[m++] = v;
			}
			double lv = DUMMY;
			if (m > 0 && method == LEVEL_MEAN) {
				lv = 0;
				for (k = 0; k < m; k++) lv += values[k];
				lv /= m;
			} else if (m > 0 && method == LEVEL_MIN) {
				lv = values[0];
				for (k = 1; k < m; k++) if (values[k] < lv) lv = values[k];
			} else if (m > 0) {
				lv = mode(values, m, triangleSize, binSize, &histogram, &histogramSize);
				if (lv == DUMMY) {
					result = 6;	/* too many bins for the range of the values */
					break;
				}
			}
			levels[(size_t)i * numColumns + c] = lv;
		}
	}
	for (i = 0; !result && i < numPoints; i++)
		for (c = 0; c < numColumns; c++) {
			double *v = data + (size_t)i * dataWidth + columnList[c], lv = levels[(size_t)i * numColumns + c];
			if (*v != DUMMY && lv != DUMMY)
				*v -= lv;
		}
	free(w.order); free(neighbours); free(values); free(levels); free(histogram);
	return result;
}

short MeanLevel(double *dataVector, int numPoints, int dataWidth, int xCol, int yCol, int timeCol, int *columnList, int numColumns,
	double smallDistWindow, double largeDistWindow, double smallTimeWindow, double largeTimeWindow)
{
	return level(LEVEL_MEAN, dataVector, numPoints, dataWidth, xCol, yCol, timeCol, columnList, numColumns,
		smallDistWindow, largeDistWindow, smallTimeWindow, largeTimeWindow, 1, 1);
}

short MinLevel(double *dataVector, int numPoints, int dataWidth, int xCol, int yCol, int timeCol, int *columnList, int numColumns,
	double smallDistWindow, double largeDistWindow, double smallTimeWindow, double largeTimeWindow)
{
	return level(LEVEL_MIN, dataVector, numPoints, dataWidth, xCol, yCol, timeCol, columnList, numColumns,
		smallDistWindow, largeDistWindow, smallTimeWindow, largeTimeWindow, 1, 1);
}

short ModeLevel(double *dataVector, int numPoints, int dataWidth, int xCol, int yCol, int timeCol, int *columnList, int numColumns,
	double smallDistWindow, double largeDistWindow, double smallTimeWindow, double largeTimeWindow, int triangleSize, double binSize)
{
	return level(LEVEL_MODE, dataVector, numPoints, dataWidth, xCol, yCol, timeCol, columnList, numColumns,
		smallDistWindow, largeDistWindow, smallTimeWindow, largeTimeWindow, triangleSize, binSize);
}

/* Each column's background is the mean over the point's neighbours (zero with none); the anomaly r, the data less that background,
 * is fitted by a times the soil vector s, a = (r.s)/(s.s). The chi2 is the sum of (r - a.s)^2 over the sum of r^2 (0 where r is all zero),
 * and r - a.s replaces the data columns. A soil vector of zeros is first set to the mean over all points of their data columns,
 * each point's divided by its first data column (points whose first column is zero or a dummy left out).
 * A dummy in a point's columns makes its chi2 and all its columns dummies. */
short Chi2Fit(double *dataVector, int numPoints, int dataWidth, int xCol, int yCol, int timeCol, double *chi2Vector,
	int *columnList, double *soilVector, int numColumns,
	double smallDistWindow, double largeDistWindow, double smallTimeWindow, double largeTimeWindow)
{
	Windows w;
	int i, c, k, n, *neighbours, zero = 1;
	double *background, ss = 0;
	short result = checkArguments(dataVector, numPoints, dataWidth, xCol, yCol, timeCol, columnList, numColumns,
		smallDistWindow, largeDistWindow, smallTimeWindow, largeTimeWindow);
	if (result)
		return result;
	if (!chi2Vector || !soilVector)
		return 7;
	for (c = 0; c < numColumns; c++)
		if (soilVector[c] != 0)
			zero = 0;
	if (zero) {
		for (c = 0; c < numColumns; c++) {
			int m = 0;
			double sum = 0;
			for (i = 0; i < numPoints; i++) {
				double first = dataVector[(size_t)i * dataWidth + columnList[0]], v = dataVector[(size_t)i * dataWidth + columnList[c]];
				if (first != 0 && first != DUMMY && v != DUMMY) {
					sum += v / first;
					m++;
				}
			}
			soilVector[c] = m > 0 ? sum / m : 0;
		}
	}
	for (c = 0; c < numColumns; c++)
		ss += soilVector[c] * soilVector[c];
	if (!openWindows(&w, dataVector, numPoints, dataWidth, xCol, yCol, timeCol, smallDistWindow, largeDistWindow, smallTimeWindow, largeTimeWindow))
		return 9;
	neighbours = malloc(sizeof(int) * (numPoints + 1));
	background = malloc(sizeof(double) * ((size_t)numPoints * numColumns + 1));
	if (!neighbours || !background)
		result = 9;

	/* the backgrounds from the values as they were read */
	for (i = 0; !result && i < numPoints; i++) {
		n = findNeighbours(&w, i, neighbours);
		for (c = 0; c < numColumns; c++) {
			int m = 0;
			double sum = 0;
			for (k = 0; k < n; k++) {
				double v = dataVector[(size_t)neighbours[k] * dataWidth + columnList[c]];
				if (v != DUMMY) {
					sum += v;
					m++;
				}
			}
			background[(size_t)i * numColumns + c] = m > 0 ? sum / m : 0;
		}
	}
	for (i = 0; !result && i < numPoints; i++) {
		double *row = dataVector + (size_t)i * dataWidth, rs = 0, rr = 0, misfit = 0, a;
		int dummy = 0;
		for (c = 0; c < numColumns; c++)
			if (row[columnList[c]] == DUMMY)
				dummy = 1;
		if (dummy) {
			chi2Vector[i] = DUMMY;
			for (c = 0; c < numColumns; c++)
				row[columnList[c]] = DUMMY;
			continue;
		}
		for (c = 0; c < numColumns; c++) {
			double r = row[columnList[c]] - background[(size_t)i * numColumns + c];
			rs += r * soilVector[c];
			rr += r * r;
		}
		a = ss > 0 ? rs / ss : 0;
		for (c = 0; c < numColumns; c++) {
			double r = row[columnList[c]] - background[(size_t)i * numColumns + c] - a * soilVector[c];
			misfit += r * r;
			row[columnList[c]] = r;
		}
		chi2Vector[i] = rr > 0 ? misfit / rr : 0;
	}
	free(w.order); free(neighbours); free(background);
	return result;
}
