/*
 * Portrait or landscape page orientation values available to report layouts.
 */
namespace AthleticsManager.Reports {
    public enum PageOrientation { Portrait, Landscape }
}
