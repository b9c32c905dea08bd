/*
 * Keeps the client's copy of one scene object's place, facing, destination, speeds, move mode and
 * link target. A location can be given as floats or as a packed grid cell: the float SetLocation
 * recomputes the cell, and the cell SetLocation rewrites x and z from it, so those stay in step,
 * while SetPosition changes only the floats and leaves the cell as it was.
 */
namespace Galletro.Client.Core
{
    /// <summary>
    /// An object of the current scene (GameCore.OnAddObject): properties and records from
    /// LGameObject plus position, destination, move mode and link. A grid index packs the cell as
    /// x = low 16 bits, z = high 16 bits.
    /// </summary>
    public class GameSceneObject : LGameObject, IGameSceneObject
    {
        /// <summary>
        /// m_fOrient is the heading about the vertical axis, the value GetOrient() returns;
        /// m_fOrientX and m_fOrientZ are the other two axes and are filled only by SetOrient.
        /// </summary>
        float m_fPosX, m_fPosY, m_fPosZ, m_fOrient;
        float m_fOrientX, m_fOrientZ;
        float m_fDestX, m_fDestY, m_fDestZ, m_fDestOrient;
        float m_fMoveSpeed, m_fRotateSpeed, m_fJumpSpeed, m_fGravity;
        int m_nMode;
        uint m_nGridIndex;
        string m_strLinkIdent = string.Empty;
        float m_fLinkX, m_fLinkY, m_fLinkZ, m_fLinkOrient;

        public bool GetPosion(ref float x, ref float y, ref float z)
        {
            x = m_fPosX; y = m_fPosY; z = m_fPosZ;
            return true;
        }

        public void SetPosition(float x, float y, float z)
        {
            m_fPosX = x; m_fPosY = y; m_fPosZ = z;
        }

        public bool GetOrient(ref float x, ref float y, ref float z)
        {
            x = m_fOrientX; y = m_fOrient; z = m_fOrientZ;
            return true;
        }

        public void SetOrient(float x, float y, float z)
        {
            m_fOrientX = x; m_fOrient = y; m_fOrientZ = z;
        }

        public uint GetIndex() { return m_nGridIndex; }
        public int GetIndexX() { return (int)(m_nGridIndex & 0xFFFF); }
        /// <summary>
        /// Shifting the unsigned index gives the z cell with no sign; for x 300 and z 5 the index
        /// is (5 &lt;&lt; 16) | 300 = 327980, so GetIndexX gives 300 and this gives 5.
        /// </summary>
        public int GetIndexY() { return (int)(m_nGridIndex >> 16); }

        public float GetPosiX() { return m_fPosX; }
        public float GetPosiY() { return m_fPosY; }
        public float GetPosiZ() { return m_fPosZ; }
        public float GetOrient() { return m_fOrient; }

        public void SetLocation(float x, float y, float z, float orient)
        {
            m_fPosX = x; m_fPosY = y; m_fPosZ = z; m_fOrient = orient;
            // The cast to int truncates, so x 12.7 and z 5.9 land in cell 12, 5.
            m_nGridIndex = (uint)(((int)z & 0xFFFF) << 16 | ((int)x & 0xFFFF));
        }

        public void SetLocation(int gridIndex, float orient)
        {
            m_nGridIndex = (uint)gridIndex;
            m_fPosX = GetIndexX();
            m_fPosZ = GetIndexY();
            m_fOrient = orient;
        }

        public float GetDestX() { return m_fDestX; }
        public float GetDestY() { return m_fDestY; }
        public float GetDestZZ() { return m_fDestZ; }
        public float GetDestOrient() { return m_fDestOrient; }
        public float GetMoveSpeed() { return m_fMoveSpeed; }

        public void SetDestination(float x, float y, float z, float orient, float moveSpeed, float rotateSpeed, float jumpSpeed, float gravity)
        {
            m_fDestX = x; m_fDestY = y; m_fDestZ = z; m_fDestOrient = orient;
            m_fMoveSpeed = moveSpeed; m_fRotateSpeed = rotateSpeed; m_fJumpSpeed = jumpSpeed; m_fGravity = gravity;
        }

        public void SetDestination(int gridIndex, float orient, float moveSpeed)
        {
            // Y is copied from the current position, and the rotate speed, jump speed and gravity
            // keep the values of the last full SetDestination call.
            m_fDestX = gridIndex & 0xFFFF;
            m_fDestZ = (uint)gridIndex >> 16;
            m_fDestY = m_fPosY;
            m_fDestOrient = orient;
            m_fMoveSpeed = moveSpeed;
        }

        public int GetMode() { return m_nMode; }
        public void SetMode(int mode) { m_nMode = mode; }

        public void SetLinkIdent(string ident)
        {
            // A null ident is stored as empty, so the field never holds null.
            m_strLinkIdent = ident ?? string.Empty;
        }

        public void SetLinkPos(float x, float y, float z, float orient)
        {
            m_fLinkX = x; m_fLinkY = y; m_fLinkZ = z; m_fLinkOrient = orient;
        }
    }
}
