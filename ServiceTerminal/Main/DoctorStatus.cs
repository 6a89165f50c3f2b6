/*
 * Lists the three states a doctor can be in: Online, Pause and Offiline.
 */
namespace WorkStation.UI.Main
{
    public enum DoctorStatus
    {
        Online, Pause, Offiline
    }
}
