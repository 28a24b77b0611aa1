using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RhythmDestruction_Windows.Source.Graphics
{
    /// <summary>
    /// Sprite-sheet animation. Each state is one image whose frames sit side by side in a single
    /// row.
    /// </summary>
    class Animation
    {
        #region Variable Declarations

        // animation state variables
        public enum Anim_States : byte { UP, DOWN, LEFT, RIGHT, Total };

        #endregion

        #region Inner Class Declarations

        //struct containing different state info
        private struct animInfo
        {
            /// <summary>
            /// Index into MediaManager.ContentList.
            /// </summary>
            public int imageID;	// id of image file
            public int numFrames;	// number of frames per state
        } // end animInfo

        // arrayList id's of various animations
        private System.Collections.ArrayList animationInfoList;

        // current animation state image and frame number
        int m_iCurrentImage;
        int m_iCurrentFrameNum;

        #endregion

        #region Methods

        #region Interface Methods

        // adds another animation to the list, takes file, number of frames for state, 
        // size of frame, scale to draw image
        public void AddState(ContentManager content, string fileName, int numFramesPerState, int FrameWidth,
            int FrameHeight, float Scale)
        {
            // add image file and get its id
            int iNewImageID = MediaManager.Instance.LoadImage(content, fileName, numFramesPerState, FrameWidth, FrameHeight, Scale);

            // create a new aniamtion imageInfo variable
            animInfo animIInfo;
            // add the image id and NumFrames
            animIInfo.imageID = iNewImageID;
            // IncrementFrame wraps the frame back to 0 at this count.
            animIInfo.numFrames = numFramesPerState;

            // add animationInfo struct to arraylist
            animationInfoList.Add(animIInfo);

            // Shows only the first frame until Draw sets the frame.
            Sprite s = (MediaManager.Instance.ContentList[iNewImageID] as Image).spriteContainer;
            s.ChangeSourceRectangle(0, 0, FrameWidth, FrameHeight);
        } // end AddState

        //sets current animation state, image, & frame back to 0
        public void Initialize()
        {
            // sets initial images id
            m_iCurrentImage = 0;
            // Initialize must run before AddState, because it creates the list that AddState
            // fills. Calling it again throws away every state.
            m_iCurrentFrameNum = 0;

            // initializes animations arraylist
            animationInfoList = new System.Collections.ArrayList();
        } // end Initialize

        //increments animation frame, and resets when sprite frame ends
        public void IncrementFrame()
        {
            // Example: with 4 frames, the sequence goes 0,1,2,3,0.
            m_iCurrentFrameNum++;

            // resets frame num to 0
            if (m_iCurrentFrameNum >= ((animInfo)animationInfoList[m_iCurrentImage]).numFrames)
                m_iCurrentFrameNum = 0;
        } // end IncrementFrame

        // method for loading animation content
        public void LoadContent()
        {
        } // end LoadContent

        // draw method for drawing the current sprite at a certain location
        public void Draw(SpriteBatch theSpriteBatch, Vector2 Position)
        {
            Image img = MediaManager.Instance.ContentList[((animInfo)animationInfoList[m_iCurrentImage]).imageID] as Image;
            
            Sprite s = img.spriteContainer;
            // Source x is frame number times frame width. Example: frame 2 of 64-pixel frames
            // starts at x 128.
            s.ChangeSourceRectangle(m_iCurrentFrameNum * img.frameWidth, 0, img.frameWidth, img.frameHeight);
            s.DrawPartOfImage(theSpriteBatch, Position);
        }   // end Draw

        // draws sprite with specified color, rotation, etc.
        public void DrawWithEffects(SpriteBatch theSpriteBatch, Vector2 Position, Color color, float rotation, float scale)
        {
            Image img = MediaManager.Instance.ContentList[((animInfo)animationInfoList[m_iCurrentImage]).imageID] as Image;

            Sprite s = img.spriteContainer;
            s.ChangeSourceRectangle(m_iCurrentFrameNum * img.frameWidth, 0, img.frameWidth, img.frameHeight);
            s.DrawPartOfImageWithEffect(theSpriteBatch, Position, color, rotation, scale);

        }   // end DrawWithEffects

        // sets current sprite to display and resets the frame if not the same
        public void SetCurrentSprite(int curSprite)
        {
            // Setting the state that is already current keeps the frame running without a reset.
            if (m_iCurrentImage != curSprite)
            {
                m_iCurrentFrameNum = 0;
                m_iCurrentImage = curSprite;
            } // end if
        } // end SetCurrentSprite

        #endregion

        #endregion
    }// end of class Animation
}// end namespace RhythmDestruction_Windows.Source.Graphics
