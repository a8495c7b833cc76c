/*
 * Models a rectangular grid of points stored row by row in one array, each marked free or
 * occupied. FillCircle marks a rounded area around a center as occupied, UpdateGridPool collects
 * the remaining free points into a caller's list, and the conversion methods scale between grid
 * and world units by one factor.
 */
using System;
using System.Collections;
using UnityEngine;


namespace GarneRa.utility
{
    public class GridPoint
    {
        public Point coord;
        public bool free;

        public GridPoint(int _x, int _y)
        {
            free = true;
            coord = new Point(_x, _y);
        }
    }


    public class Grid2D
    {
        private readonly float m_gridScale;
        public GridPoint[] GridXy;
        public ArrayList FreeGrid = new ArrayList();


        public Grid2D(float _gridScale, int _sizeX, int _sizeY)
        {
            GridXy = new GridPoint[_sizeY * _sizeX];
            m_gridScale = _gridScale;

            for (int x = 0; x < _sizeX; x++)
            {
                for (int y = 0; y < _sizeY; y++)
                {
                    // Row-major index: in a 4-wide grid, point (1, 2) sits at 2 * 4 + 1 = 9.
                    int ofs = y * _sizeX + x;
                    GridXy[ofs] = new GridPoint(x, y);
                }
            }
        }


        /// <summary>
        /// Clears the given list and refills it with the free points, column by column; the sizes
        /// must match those the grid was built with for the offsets to line up.
        /// </summary>
        public void UpdateGridPool(int _sizeX, int _sizeY, ref ArrayList _gridPoolXy)
        {
            _gridPoolXy.Clear();

            for (int x = 0; x < _sizeX; x++)
            {
                for (int y = 0; y < _sizeY; y++)
                {
                    int ofs = y * _sizeX + x;

                    if (GridXy[ofs].free)
                    {
                        _gridPoolXy.Add(GridXy[ofs]);
                    }
                }
            }
        }

        /// <summary>
        /// transform grid position to world position
        /// </summary>
        public Vector3 ConvertGridToWorld(int _posX, int _posY, int _posZ)
        {
            return new Vector3(_posX * m_gridScale, _posY * m_gridScale, _posZ * m_gridScale);
        }

        /// <summary>
        /// convert grid size to world distance 
        /// </summary>
        public float ConvertGridToWorld(int _radius)
        {
            return _radius * m_gridScale;
        }

        /// <summary>
        /// convert world distance to grid size 
        /// </summary>
        public int ConvertWorldToGrid(float _radius)
        {
            // The cast truncates toward zero: with scale 0.5, a distance of 1.7 gives 3.
            return (int)(_radius / m_gridScale);
        }


        /// <summary>
        /// set grid points to not free. place around center to half circle
        /// </summary>
        public void FillCircle(int _posX, int _posY, int _radius, int _sizeX, int _sizeY)
        {
            int diameter = 2 * _radius;

            for (int i = 0; i < diameter; i++)
            {
                int cy = _posY - _radius + i;

                if (cy < 0 || cy >= _sizeY)
                {
                    continue;
                }

                // get width of the picture 
                int width = (int)(Math.Sqrt(Math.Cos(Math.PI / 2 * (i - _radius) / _radius)) * diameter);
                int x = _posX - width / 2;

                // Clip at the left and right edges so only cells inside the row are marked.
                if (x < 0)
                {
                    width += x;
                    x = 0;
                }

                if (x + width >= _sizeX)
                {
                    width -= x + width - _sizeX;
                }

                int ofs = (_posY - _radius + i) * _sizeX + x;

                for (int j = 0; j < width; j++)
                {
                    GridXy[ofs + j].free = false;
                }
            }
        }


    }
}
