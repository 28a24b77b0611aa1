using Microsoft.Xna.Framework;

namespace RhythmDestruction_Windows.Source.Helper
{
    // VectorEase class - can be used to ease between 2 vectors over a given time!
    public class VectorEase
    {
        private Vector3 currentLocation;
        private SimpleEase easeX;
        private SimpleEase easeY;
        private SimpleEase easeZ;
        private SimpleEase.EASE_TYPE easeTypeValue;

        // Access the current location of this easer
        public Vector3 CurrentLocation
        {
            // This changes only in Update. Right after Start it holds startingPos until the first
            // Update runs.
            get { return currentLocation; }
        }

        // See if this easer is being used
        public bool IsRunning
        {
            get
            {
                // The ease runs while any axis is still running. When durations differ, it ends
                // when the longest one finishes.
                if (!easeX.IsRunning && !easeY.IsRunning && !easeZ.IsRunning)
                    return false;
                else
                    return true;
            }
        }

        public SimpleEase.EASE_TYPE easeType
        {
            get { return easeTypeValue; }
            set { easeTypeValue = value; }
        }
        public VectorEase()
        {
            // New easers default to SINE.
            easeType = SimpleEase.EASE_TYPE.SINE;
            easeX = new SimpleEase();
            easeY = new SimpleEase();
            easeZ = new SimpleEase();
        }

        // Start an ease using the given starting position, target position and duration for the x, y and z axis's
        public void Start(Vector3 startingPos, Vector3 targetPos, float durationX, float durationY, float durationZ)
        {
            // Set starting location
            currentLocation = startingPos;

            // The ease type is copied to each axis at Start. Changing easeType during an ease
            // affects only the next Start.
            easeX.easeType = easeType;
            easeY.easeType = easeType;
            easeZ.easeType = easeType;

            // Start each ease with a given duration
            easeX.Start(startingPos.X, targetPos.X, durationX);
            easeY.Start(startingPos.Y, targetPos.Y, durationY);
            easeZ.Start(startingPos.Z, targetPos.Z, durationZ);
        }

        // Update each ease in turn
        public void Update()
        {
            easeX.Update();
            easeY.Update();
            easeZ.Update();

            // Current position is made up of each ease's current value
            currentLocation = new Vector3(easeX.CurrentValue,
                easeY.CurrentValue,
                easeZ.CurrentValue);
        }
    }
}
