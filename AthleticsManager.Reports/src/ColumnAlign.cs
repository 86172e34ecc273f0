/*
 * Horizontal alignment options for report text blocks and table columns.
 */
namespace AthleticsManager.Reports {
    public enum ColumnAlign { Left, Center, Right }
}
