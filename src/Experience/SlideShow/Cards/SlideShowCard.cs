using UI.AppMenu.Carousel;

using UnityEngine;

namespace Experience.SlideShow.Cards
{
    
}
