using System.Drawing;
using System.IO;
using CaldeRo;
using Xunit;

namespace Tests.CaldeRo
{
    public class CameraCalibrationTests
    {
        [Fact]
        public void SaveThenLoadKeepsGridPointsAndAddress()
        {
            var cc = new CameraCalibration("127.0.0.1", "Bench", 2, 2, 100, 50, 1, 300);
            cc.HaveValidPoints = true;
            cc.WorldPoints = new PointF[2, 2];
            cc.MappedPoints = new PointF[2, 2];
            cc.MappedPoints[1, 1] = new PointF(640, 480);
            string file = Path.GetTempFileName();
            cc.Save(file);
            var back = CameraCalibration.Load(file);
            File.Delete(file);
            Assert.Equal("127.0.0.1", back.ID);
            Assert.Equal(new PointF(640, 480), back.MappedPoints[1, 1]);
            Assert.Equal(100.0, back.DX);
        }
    }
}
